/*
 * Provides accent- and case-insensitive substring search for strings.
 */
using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;

public static class StringExtensions {
    public static string SearchNormalize(this string text) {
        if (text == null) return string.Empty;
        return text.ToLower().WithoutDiacritics();
    }

    public static string WithoutDiacritics(this string text) {
        // Decomposing splits accented letters into a base letter plus combining marks, which are
        // dropped before recomposing, so "é" becomes "e".
        var normalized = text.Normalize(NormalizationForm.FormD);
        var chars = new StringBuilder();
       
        foreach (var c in normalized) {
            var cat = CharUnicodeInfo.GetUnicodeCategory(c);
            if (cat != UnicodeCategory.NonSpacingMark) chars.Append(c);
        }
       
        return chars.ToString().Normalize(NormalizationForm.FormC);
    }

    public static bool SearchCompare(this string text, string query) {
        // An empty or null query matches any text, and a null text normalizes to empty; "São
        // Paulo".SearchCompare("sao") is true.
        if (string.IsNullOrEmpty(query)) return true;
        var normalizedText = text.SearchNormalize();
        var normalizedQuery = query.SearchNormalize();
        return normalizedText.Contains(normalizedQuery);
    }
}
