/*
 * Declares marker attributes that carry editor settings for fields, properties and classes. Unlike
 * the other two, ExposedPropertyLayout is not inherited by overriding members.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,
    Inherited = true, AllowMultiple = false)]
public class ExposedProperty : Attribute
{
    public bool IsStringMultiline;
    public string ToolTip = string.Empty;
}

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class ExposedClass : Attribute
{
    public bool DrawDefaultInspector = false;
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public class ExposedPropertyLayout : Attribute
{
    public Type HandleAsType;
}
