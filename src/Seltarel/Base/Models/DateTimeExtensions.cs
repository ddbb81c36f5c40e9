using System;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// Catalan names of days and months.
    /// </summary>
    public static class DateTimeExtensions
    {
        static readonly string[] Days = { "Diumenge", "Dilluns", "Dimarts", "Dimecres", "Dijous", "Divendres", "Dissabte" };
        static readonly string[] Months = { "gener", "febrer", "març", "abril", "maig", "juny", "juliol", "agost", "setembre", "octubre", "novembre", "desembre" };

        public static string DayOfWeek(DateTime date)
        {
            return Days[(int)date.DayOfWeek];
        }

        public static string MonthName(this DateTime date)
        {
            return Months[date.Month - 1];
        }

        /// <summary>
        /// "de maig", but "d'abril" before a vowel.
        /// </summary>
        public static string MonthNameWithPreposition(this DateTime date)
        {
            var month = date.MonthName();
            return ("aeiou".IndexOf(month[0]) >= 0 ? "d'" : "de ") + month;
        }
    }
}
