/*
 * Groups time, rectangle, exception-text and easing helpers that share no state. Unix times are
 * whole seconds since the UTC epoch field, truncated toward zero.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ALNOMEX
{
public static class AqUtils
{
    public static readonly DateTime UnixZeroTimeUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static string FormatInnerException(Exception e)
    {
        return string.Format(
            "-----------Inner exception-----------\n{0}\n-------End of inner exception--------", e);
    }

    public static Rect NormalizedRect(Rect rect)
    {
        var x0 = Mathf.Min(rect.xMin, rect.xMax);
        var x1 = Mathf.Max(rect.xMin, rect.xMax);

        var y0 = Mathf.Min(rect.yMin, rect.yMax);
        var y1 = Mathf.Max(rect.yMin, rect.yMax);

        // Swapped edges become a positive size: xMin 10 with width -4 gives x 6 and width 4.
        return new Rect(x0, y0, x1 - x0, y1 - y0);
    }

    public static int UnixTimeNowUtc()
    {
        return ToUnixTimeUtc(DateTime.UtcNow);
    }

    public static int ToUnixTimeUtc(DateTime dateTime)
    {
        // Converts to UTC first, so a local or unspecified DateTime is shifted before the tick
        // difference is divided into seconds.
        return (int)((dateTime.ToUniversalTime().Ticks - UnixZeroTimeUtc.Ticks) / TimeSpan.TicksPerSecond);
    }

    public static float EaseOut(float A, float B, float Alpha, float Exp)
    {
        // With Exp 2, an Alpha of 0.25 gives a blend of 0.5, so the value rises fast early.
        return Mathf.Lerp(A, B, Mathf.Pow(Alpha, 1.0f / Exp));
    }

    public static float EaseIn(float A, float B, float Alpha, float Exp)
    {
        return Mathf.Lerp(A, B, Mathf.Pow(Alpha, Exp));
    }

    public static float EaseInOut(float A, float B, float Alpha, float Exp)
    {
        float ActualAlpha;

        // Ease-in applied to the first half of the interval
        if (Alpha < 0.5)
        {
            // Both halves meet at 0.5; with Exp 2, an Alpha of 0.25 gives 0.125 and an Alpha of
            // 0.75 gives 0.875.
            ActualAlpha = 0.5f * Mathf.Pow(Alpha * 2.0f, Exp);
        }
            // Ease-out applied to the second half of the interval
        else
        {
            ActualAlpha = 1 - 0.5f * Mathf.Pow((1 - Alpha) * 2.0f, Exp);
        }

        return Mathf.Lerp(A, B, ActualAlpha);
    }
}
}
