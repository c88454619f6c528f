/*
 * Gives a DateTime's day bounds and a fixed invariant-culture text form. It also applies a formula
 * that either shifts the date by a signed amount of one unit or replaces it with an absolute date
 * in that same text form.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Fenrario.Trinity.Common.Utilities.Extensions
{
    public static class DateTimeExtensions
    {
        private const string TRINITY_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public static DateTime StartOfDay(this DateTime dateTime)
        {
            return dateTime.Date;
        }

        public static DateTime EndOfDay(this DateTime dateTime)
        {
            // The last whole second of the same day: 14 Dec 10:30 gives 14 Dec 23:59:59, which
            // leaves out the day's final fraction of a second.
            return dateTime.Date.AddDays(1).AddSeconds(-1);
        }

        public static string ToTrinityDateString(this DateTime dateTime)
        {
            return dateTime.ToString(TRINITY_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "-1d" or "+12h" (units s, m, h, d) is added to the date; a formula in the
        /// ToTrinityDateString format is that date.
        /// </summary>
        public static DateTime AddTrinityFormula(this DateTime dateTime, string formula)
        {
            var match = Regex.Match(formula, @"^(?<amount>[+-]?\d+)(?<unit>[smhd])$");
            if (!match.Success)
            {
                // Text that is not an offset, such as "1w" or "+1.5h", must be an exact date in
                // the fixed format, or ParseExact throws a FormatException.
                return DateTime.ParseExact(formula, TRINITY_DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            // An amount beyond the int range, such as "99999999999d", still matches the pattern,
            // so int.Parse throws here.
            var amount = int.Parse(match.Groups["amount"].Value, CultureInfo.InvariantCulture);
            switch (match.Groups["unit"].Value)
            {
                case "s":
                    return dateTime.AddSeconds(amount);
                case "m":
                    return dateTime.AddMinutes(amount);
                case "h":
                    return dateTime.AddHours(amount);
                default:
                    return dateTime.AddDays(amount);
            }
        }
    }
}
