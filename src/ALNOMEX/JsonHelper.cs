/*
 * Pretty-prints compact JSON in one pass, tracking nesting depth and whether the scan is inside a
 * string literal.
 */
using System.Text;

namespace ALNOMEX
{
	public static class JsonHelper
	{
		// indents compact json: one member or element a line; strings are copied untouched
		public static string FormatJsonString(string json, string indent)
		{
			var sb = new StringBuilder(json.Length * 2);
			int level = 0;
			bool inString = false;
			for (int i = 0; i < json.Length; i++)
			{
				char ch = json[i];
				if (inString)
				{
					sb.Append(ch);
					// A backslash copies the following character too, so an escaped quote such as
					// \" does not end the string.
					if (ch == '\\' && i + 1 < json.Length) sb.Append(json[++i]);
					else if (ch == '"') inString = false;
					continue;
				}
				switch (ch)
				{
					case '"':
						inString = true;
						sb.Append(ch);
						break;
					case '{':
					case '[':
						sb.Append(ch);
						// An empty pair like "{}" or "[]" is copied whole and stays on one line,
						// without raising the level.
						if (i + 1 < json.Length && (json[i + 1] == '}' || json[i + 1] == ']'))
						{
							sb.Append(json[++i]);
							break;
						}
						NewLine(sb, indent, ++level);
						break;
					case '}':
					case ']':
						// The level drops before the newline, so the closing bracket lines up with
						// the line that opened it.
						NewLine(sb, indent, --level);
						sb.Append(ch);
						break;
					case ',':
						sb.Append(ch);
						NewLine(sb, indent, level);
						break;
					case ':':
						sb.Append(": ");
						break;
					default:
						// Whitespace outside strings is dropped, so input that is already indented
						// gets re-indented instead of doubled.
						if (!char.IsWhiteSpace(ch)) sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		private static void NewLine(StringBuilder sb, string indent, int level)
		{
			sb.Append('\n');
			for (int i = 0; i < level; i++) sb.Append(indent);
		}
	}
}
