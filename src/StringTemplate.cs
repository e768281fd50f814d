using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Enables very simple string templating - formatting of strings in C#.
/// </summary>
/// <example>
/// <code>
/// var oldStyle = string.Format("Hello, {0}! Current time is {1}.", name, DateTime.Now);
///	StringTemplate templ = "Hello, {name}! Current time is {now:d}.";
/// string lateParsedStr = templ.ToString(new { name = name, now = DateTime.Now });
/// </code>
/// </example>
[System.Diagnostics.DebuggerDisplay("{_template}")]
public class StringTemplate
{
	readonly Substitution[] _substitutions;
    readonly string _template;

    /// <summary>
    /// Creates new object, if necessary.
    /// </summary>
    /// <param name="template">Should be used to init.</param>
    /// <exception cref="ArgumentNullException">Parameter is null.</exception>
    /// <exception cref="ArgumentException">Template is invalid.</exception>
	public StringTemplate(string template)
    {
        if (template == null)
        {
            throw new ArgumentNullException("template");
        }

		_template = template;
		_substitutions = Parse(template);
	}
	
	public static string SelectPlural(long l, IList<string> Plural)
	{
		if (Plural == null || Plural.Count == 0)
			return null;
		else if (Plural.Count == 3)
		{
			if (l < 0)
				l = -l;
			l %= 100;
			if (l >= 11 && l <= 19)
				return Plural[2];
			l %= 10;
			if (l >= 1 && l <= 4)
				switch ((int)(l - 1))
				{
				case 0:
					return Plural[0];
				case 1:	case 2:	case 3:
					return Plural[1];
				}
			return Plural[2];
		}
		else if (Plural.Count == 2)
		{
			if (l < 0)
				l = -l;
			int s = (l == 1) ? 0 : 1;
			return Plural[s];
		}
		return Plural[0];	
	}

    /// <summary>
    /// Returns count of templates.
    /// </summary>
    public int CountTemplates
    {
        get 
        {
            return (_substitutions != null) ? _substitutions.Length : 0; 
        }
    }

	[System.Diagnostics.DebuggerDisplay("{Start} {Template}")]
	class Substitution
	{
		public readonly string Name;
		public readonly string Template;
		public readonly int Start;
		public readonly int Length;
        public readonly string Format;
		public readonly string[] Plural;
		public bool EmptyString; 
		public Substitution(string name, string template, int start, int length, string format = null, string[] plural = null)
		{
			Name = name;
			Template = template;
			Start = start;
			Length = length;
			Format = format;
			Plural = plural;
		}		
		public string SelectPlural(long l)
		{
			return StringTemplate.SelectPlural(l, Plural);
		}
		
		public string SelectPlural(object value, IFormatProvider provider)
		{
			IConvertible convertible;
			if ((convertible = value as IConvertible) != null)
				return SelectPlural(convertible.ToInt64(provider));
			else if (value is string)
				return SelectPlural(long.Parse(value.ToString()), provider);
			else
				return SelectPlural(1);
		}
	}
	
	enum FSMState
	{
		String = 0,
		Key = 1,	//{key... 
		Format = 2, //{key:format...
		Plural = 3  //{@key:plural...
	}
	
	static readonly Comparison<Substitution> Comparer = new Comparison<Substitution>(Compare);
	
	Substitution[] Parse(string template)
	{
		if (!template.Contains("{"))
			return null;
		
        var sb = new System.Text.StringBuilder();
        var fmt = new System.Text.StringBuilder();
        var full = new System.Text.StringBuilder();
		var plr = new System.Text.StringBuilder();
        var substitutions = new List<Substitution>();
        var state = FSMState.String;
        int count = template.Length;
        int start = 0;
		bool isAt = false;
		bool isTilde = false;
        
        for (int index = 0; index != count; ++index)
        {
            var chr = template[index];

            switch (state)
            {
            case FSMState.String:
                if (chr == '{')
                {
                    state = FSMState.Key;
                    start = index;
                }
                break;
            case FSMState.Key:
                if (chr == '}')
                {
                    state = FSMState.String;
                    var substitution = new Substitution(sb.ToString(), full.ToString(), start, index - start + 1, fmt.Length == 0 ? null : fmt.ToString());
                    substitution.EmptyString = isTilde;
                    substitutions.Add(substitution);
                    sb.Length = full.Length = fmt.Length = plr.Length = 0;
					isAt = isTilde = false;					
                    break;
                }
				else
				{
					full.Append(chr);
					if (chr == '@' && index == start+1)
						isAt = true;
					else if (chr == '~' && index == start+1)
						isTilde = true;
					else if (chr == ':')
					{
						state = isAt ? FSMState.Plural : FSMState.Format;
						isAt = false;
					}
					else
					{
						sb.Append(chr);
						if (chr == '{')
						{
							state = FSMState.String; // {{ is supported for { symbol
							sb.Length = full.Length = 0;
						}	
					}
					break;
				}
			case FSMState.Plural:
				if (chr == '}')
				{
					state = FSMState.String;
                    var substitution = new Substitution(sb.ToString(), full.ToString(), start, index - start + 1, plural: ParsePlural(plr.ToString()));
                    substitution.EmptyString = isTilde;
                    substitutions.Add(substitution);
                    sb.Length = full.Length = fmt.Length = plr.Length = 0;
					isAt = isTilde = false;					
					break;
				}
				else
				{
					full.Append(chr);
					plr.Append(chr);
					break;
				}
            case FSMState.Format:
			{
				if (chr == '}')
                {
                    state = FSMState.String;
                    var substitution = new Substitution(sb.ToString(), full.ToString(), start, index - start + 1, fmt.Length == 0 ? null : fmt.ToString());
                    substitution.EmptyString = isTilde;
                    substitutions.Add(substitution);
                    sb.Length = full.Length = fmt.Length = 0;
					isAt = isTilde = false;					
                	break;
				}
                else
                {
                    fmt.Append(chr);
                    full.Append(chr);
                }
                break;
			}
            }
        }
		
		if (state != FSMState.String)
		{
			int startIndex = Math.Max(start - 5, 0);
			startIndex = Math.Max(0, template.LastIndexOfAny(new char[] { ' ', ',', '{', '}' }, startIndex));
			var nearLength = Math.Min(start + 10, template.Length) - startIndex;
			throw new ArgumentException("Token '}' expected from the " + start + " position near '" + template.Substring(startIndex, nearLength) + "'.",
				"template");
		}

		substitutions.Sort(Comparer);
		return substitutions.ToArray();
	}
	
	string[] ParsePlural(string p)
	{
		var spl = p.Split(',');
		if (spl.Length == 0)
			return null;
		for (int i = 0; i != spl.Length; ++i)
			spl[i] = spl[i].Trim();
		return spl;
	}
	
	static int Compare(Substitution a, Substitution b)
	{
		return b.Start - a.Start;
	}

    /// <summary>
    /// Checks if the template is valid for given dictionary of parameters.
    /// Template is valid if all keys are present.
    /// </summary>
    /// <param name="parameters">Dictionary of key-value pairs. May be null.</param>
    /// <returns>True if given parameters are valid for template.</returns>
    public bool IsValid(IDictionary<string, object> parameters = null)
    {
        if (_substitutions == null)
        {
            return true;
        }

        if (parameters == null)
        {
            return false;
        }

        for (var index = 0; index != _substitutions.Length; ++index)
        {
            if (!parameters.ContainsKey(_substitutions[index].Name))
            {
                return false;
            }
        }
        return true;
    }

    public override string ToString()
    {
        return _template;
    }

    public override bool Equals(object obj)
    {
        if (obj is StringTemplate)
        {
            return _template.Equals(((StringTemplate)obj)._template);
        }
        if (obj is string)
        {
            return _template.Equals(obj);
        }
        return base.Equals(obj);	
    }

    public override int GetHashCode()
    {
        return _template.GetHashCode();
    }

    static string MakeString(object value, string format, IFormatProvider formatProvider)
    {
        if (value == null)
        {
            return null;
        }
        var formattable = value as IFormattable;
        var convertible = value as IConvertible;
        if (formattable != null && format != null)
        {
            return formattable.ToString(format, formatProvider);
        }
        if (convertible != null)
        {
            return convertible.ToString(formatProvider);
        }
        return value.ToString();
    }

    /// <summary>
    /// Allows implicit conversions between string and StringTemplate.
    /// </summary>
    /// <param name="value">String to be converted.</param>
    /// <returns>New StringTemplate corresponding to given string. May be null.</returns>
    [System.Diagnostics.DebuggerStepThrough]
    public static implicit operator StringTemplate(string value)
    {
        if (String.IsNullOrEmpty(value))
            return null;
        return new StringTemplate(value);
    }

    /// <summary>
    /// Processes template using given anonymous object giving it properties as parameters.
    /// </summary>
    /// <param name="parameters">Parameters (via properties of anonymous object) to be used with this template.</param>
    /// <returns>Compiled template. May be null.</returns>
    /// <example>This <code>Hello, {name}! Today is {now}</code>used with
    /// <code>new { name = "World", now = DateTime.Now }</code> gives:</example>
    /// <example><code>Hello, World! Today is June 4 2013 09:48:00 PM</code></example>
    public string ToString(object parameters)
    {
        var dict = new Dictionary<string, object>();
        foreach (var prop in parameters.GetType().GetProperties())
        {
            dict[prop.Name] = prop.GetValue(parameters, null);
        }
        return ToString(dict);
    }

    /// <summary>
    /// Processes template using given dictionary for parameters where keys are parameter 
    /// names and values are the parameters themselves.
    /// Does not depend on current culture.
    /// </summary>
    /// <param name="parameters">Key-value pairs - parameters for the template.</param>
    /// <returns>Compiled template or null.</returns>
    public string ToString(IDictionary<string, object> parameters)
    {
        return ToString(parameters, null);
    }

    /// <summary>
    /// Processes template using given dictionary for parameters where keys are parameter 
    /// names and values are the parameters themselves.
    /// </summary>
    /// <param name="parameters">Key-value pairs - parameters for the template.</param>
    /// <param name="formatProvider">Culture to be used (passed to ToString(IFormatProvider) methods).</param>
    /// <returns>Compiled template or null.</returns>
    public string ToString(IDictionary<string, object> parameters, IFormatProvider formatProvider)
    {
        if (_substitutions == null)
        {
            return _template;
        }

        var builder = new System.Text.StringBuilder(_template);
        for (int index = 0; index != _substitutions.Length; ++index)
        {
            var substitution = _substitutions[index];
            object val;
            if (!parameters.TryGetValue(substitution.Name, out val))
            {
                continue;
            }
            builder.Remove(substitution.Start, substitution.Length);
			if (!substitution.EmptyString)
			{
				if (substitution.Plural == null)
					builder.Insert(substitution.Start, MakeString(val, substitution.Format, formatProvider) ?? substitution.Template);
				else
					builder.Insert(substitution.Start, substitution.SelectPlural(val, formatProvider) ?? substitution.Template);
			}
        }
        return builder.ToString();
    }
}
