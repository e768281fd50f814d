/*
 * Declares two Unity property attributes that store tooltip text, one also with a float min and
 * max, all set once by their constructors.
 */
using UnityEngine;

public class RangedTooltipAttribute : PropertyAttribute
{
    public readonly float min;
    public readonly float max;
    public readonly string text;

    public RangedTooltipAttribute(string text, float min, float max)
    {
        this.text = text;
        this.min = min;
        this.max = max;
    }
}

public class TooltipAttribute : PropertyAttribute
{
    public readonly string text;

    public TooltipAttribute(string text)
    {
        this.text = text;
    }
}
