// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin): each
// control drawn in OnGUI becomes one line of the frame's text screen (see GuiScreen), and answers the
// clicks and typing that a host or a test queued there. Layout groups indent what they hold.
namespace UnityEngine
{
	public static class GUI
	{
		private static readonly GUISkin sSkin = new GUISkin();

		// set back to the identity and true at the start of each frame, as Unity does for each OnGUI
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static bool enabled { get; set; } = true;

		public static GUISkin skin { get { return sSkin; } }
	}

	public class GUIStyle
	{
		public string name { get; set; }
	}

	public class GUISkin
	{
		private readonly GUIStyle mBox = new GUIStyle { name = "box" };

		public GUIStyle box { get { return mBox; } }
	}

	public sealed class GUILayoutOption
	{
		internal enum Type { Width, Height, MinHeight }

		internal readonly Type type;
		internal readonly float value;

		internal GUILayoutOption(Type type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.Height, height); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight); }

		public static void BeginArea(Rect screenRect) { GuiScreen.Indent(1); }
		public static void EndArea() { GuiScreen.Indent(-1); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GuiScreen.Indent(1); }
		public static void EndHorizontal() { GuiScreen.Indent(-1); }
		public static void BeginVertical(params GUILayoutOption[] options) { GuiScreen.Indent(1); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GuiScreen.Indent(1); }
		public static void EndVertical() { GuiScreen.Indent(-1); }

		// nothing scrolls on a text screen: the position comes back as it was
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			GuiScreen.Indent(1);
			return scrollPosition;
		}

		public static void EndScrollView() { GuiScreen.Indent(-1); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GuiScreen.Write(text);
		}

		public static void Box(Texture image, params GUILayoutOption[] options)
		{
			GuiScreen.Write(image != null ? "[Box: image " + image.width + "x" + image.height + "]" : "[Box]");
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			bool clicked = GuiScreen.Click(text);
			GuiScreen.Write("[" + text + "]");
			return clicked;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GuiScreen.Click(text)) value = !value;
			GuiScreen.Write((value ? "[x] " : "[ ] ") + text);
			return value;
		}

		// the selected item is written between > and <
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GuiScreen.Click(texts[i])) selected = i;
			var items = new string[texts.Length];
			for (int i = 0; i < texts.Length; i++) items[i] = i == selected ? ">" + texts[i] + "<" : texts[i];
			GuiScreen.Write("Grid: " + string.Join(" | ", items));
			return selected;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			text = GuiScreen.TakeText() ?? text;
			GuiScreen.Write("TextField: " + text);
			return text;
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			text = GuiScreen.TakeText() ?? text;
			GuiScreen.Write("TextArea: " + text);
			return text;
		}
	}
}
