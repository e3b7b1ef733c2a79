/*
 * Static helpers that turn strings and numbers into display text: case conversion, comma-grouping
 * the integer part of a number, and formatting seconds and floats.
 */
using UnityEngine;
using System.Xml.Serialization;

public static class TextUtils 
{
    public static string ApplyDisplayMode(string text, TextDisplayMode displayMode) {
        switch (displayMode) {
        case TextDisplayMode.Lowercase: return text.ToLower();
        case TextDisplayMode.Uppercase: return text.ToUpper();
        default: return text;
        }
    }

    public static string CurrencyFormater( string text ) {
        string[] textSeparatedByDot = text.Split ('.', ',');

        // Text with at most one separator is grouped as CurrencyFormater2 does; more is left as given.
        if (textSeparatedByDot.Length < 3) {
            return CurrencyFormater2(text);
        }

        return text;
    }

    public static string CurrencyFormater2 (string text)
    {
        string[] v = text.Split ('.',',');
        string builtStr = string.Empty, reversedStr = string.Empty;
        string delimiter = ",";

        // Walks the digits before the first separator from last to first, adding a comma after
        // every third digit unless it is the leftmost one; for example, "1234567.89" builds
        // "765,432,1".
        for (int i = v [0].Length - 1, c = 1; i >= 0; i--, c++) {
            builtStr += v [0] [i];

            if (c % 3 == 0 && v [0].Length != c) {
                builtStr += delimiter;
            }
        }

        // Reverses the built string back into reading order, so the example gives "1,234,567" and
        // the fraction part is dropped.
        for(int i = builtStr.Length - 1; i >= 0; i--) {
            reversedStr += builtStr [i];
        }

        return reversedStr;
    }

    public static string TimeFormater(float spanSeconds) {
        if(spanSeconds == 0f) {
            return "0:00.00";
        }

		System.TimeSpan t = System.TimeSpan.FromSeconds( spanSeconds );
		// Hundredths come from the milliseconds divided by ten; for example, 75.5 seconds gives
		// "1:15.50".
		return t.Minutes + ":" +(t.Seconds % 60).ToString( "D2" ) + "." + ((t.Milliseconds %1000) / 10).ToString( "D2" );
	}
    public static string IntFormater( float val) {
        // Rounds to the nearest integer before the "N0" format adds the current culture's group
        // separators.
        return Mathf.RoundToInt(val).ToString( "N0" );
    }

}
