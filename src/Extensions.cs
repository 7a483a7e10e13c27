using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Returns str with the character at index replaced, e.g. "A_C".EditCharAt("B", 1) gives
    /// "ABC".
    /// </summary>
    public static string EditCharAt(this string str, string replacement, int index)
    {
        return str.Substring(0, index) + replacement + str.Substring(index + 1);
    }

    /// <summary>
    /// Lower case with the first letter of each sentence in capitals, e.g. "IBU KOTA. NEGARA?" gives
    /// "Ibu kota. Negara?".
    /// </summary>
    public static string ToSentenceCase(this string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }

        return Regex.Replace(str.ToLower(), @"(^\s*\w|[.!?]\s+\w)", m => m.Value.ToUpper());
    }

    public static bool In<T>(this T value, params T[] list)
    {
        return list != null && list.Contains(value);
    }

    /// <summary>
    /// Hours, minutes and seconds, e.g. 3725 gives "01:02:05"; hours go past 24.
    /// </summary>
    public static string FormatTimeHMS(this float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
    }

    /// <summary>
    /// Hours and minutes, e.g. 600 gives "00:10".
    /// </summary>
    public static string FormatTimeHM(this float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0:00}:{1:00}", (int)t.TotalHours, t.Minutes);
    }

    /// <summary>
    /// Hours ("jam") and minutes ("menit"), e.g. 3900 gives "1 jam 5 menit".
    /// </summary>
    public static string FormatTimeJM(this float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return (int)t.TotalHours + " jam " + t.Minutes + " menit";
    }

    /// <summary>
    /// Days ("hari") and hours ("jam"), e.g. 97200 gives "1 hari 3 jam".
    /// </summary>
    public static string FormatTimeDH(this float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return t.Days + " hari " + t.Hours + " jam";
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(x, pos.y, pos.z);
    }

    /// <summary>
    /// Rounds to the nearest multiple, halves away from zero, e.g. 31 to 20 gives 40 and 29 gives
    /// 20.
    /// </summary>
    public static int RoundToNearestMultiple(this int value, int multiple)
    {
        return (int)Math.Round((double)value / multiple, MidpointRounding.AwayFromZero) * multiple;
    }
}
