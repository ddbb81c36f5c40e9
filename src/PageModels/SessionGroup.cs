/*
 * A list of sessions tied to one Date, with a Title recomputed from Date on each read, so it
 * reflects any later change to Date.
 */
using Seltarel.Base.Models;
using System;
using System.Collections.Generic;

namespace Seltarel.FX.PageModels
{
    public class SessionGroup: List<Session>
    {
        public SessionGroup(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }
        public string Title { get { return GetTitle(); } }

        private string GetTitle()
        {
            return string.Format("{0}, {1} {2} de {3}", DateTimeExtensions.DayOfWeek(Date), Date.Day, Date.MonthNameWithPreposition(), Date.Year);
        }
    }
}
