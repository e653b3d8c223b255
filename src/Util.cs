using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EscolaSabatina.Android
{
    public static class Util
    {
        static readonly string[] Palavroes = { "porra", "caralho", "merda", "puta", "buceta", "cacete", "foda", "fodase", "viado", "cu", "bosta", "babaca", "otario", "arrombado" };

        /// <summary>
        /// True when the text holds a censored word as a whole word, whatever the case and accents.
        /// </summary>
        public static bool IsPalavao(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;
            // Lowercase, decompose to NFD and drop combining marks, so "otário" compares as
            // "otario".
            var semAcento = new string(text.ToLowerInvariant().Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
            // Split on non-word runs and require an exact word match, so "cu" does not match
            // "cuidado". Empty pieces from the split never match.
            return Regex.Split(semAcento, @"\W+").Any(p => Palavroes.Contains(p));
        }
    }
}
