// Stand-in for the XamForms.Controls.Calendar package: a highlighted day, only the members this app calls, written from its callers.
using System;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class SpecialDate
    {
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }

        public Color BackgroundColor { get; set; } = Color.Default;

        public Color TextColor { get; set; } = Color.Default;

        public bool Selectable { get; set; }
    }
}
