/*
 * String extensions that delete every character outside a set: ASCII letters and digits, ASCII
 * letters only, or ASCII digits only. Accented letters and non-Latin digits are removed as well.
 */
using System.Text.RegularExpressions;

public static class RegexConvert
{
    public static string ToAlphaNumericOnly(this string input)
    {
        Regex rgx = new Regex("[^a-zA-Z0-9]");
        return rgx.Replace(input, string.Empty);
    }

    public static string ToAlphaOnly(this string input)
    {
        Regex rgx = new Regex("[^a-zA-Z]");
        return rgx.Replace(input, string.Empty);
    }

    public static string ToNumericOnly(this string input)
    {
        Regex rgx = new Regex("[^0-9]");
        return rgx.Replace(input, string.Empty);
    }
}
