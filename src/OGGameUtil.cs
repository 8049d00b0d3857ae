/*
 * Turns an eight-digit hex string into a Unity colour, reading one byte per channel in red, green,
 * blue, alpha order and scaling each to 0..1.
 */
using System.Globalization;
using UnityEngine;

public static class OGGameUtil
{
    /// <summary>
    /// "RRGGBBAA" to a colour; for example "47C48BFF" is (71, 196, 139, 255) / 255.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        // A string shorter than eight characters throws from Substring. A leading '#' or any
        // non-hex pair throws from byte.Parse.
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}
