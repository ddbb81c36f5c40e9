using System;
using System.ComponentModel;
using SQLite;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// One performance of a show; Show, Theater and Organization are attached by the page models
    /// and not stored.
    /// </summary>
    public class Session : INotifyPropertyChanged
    {
        int _score;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey]
        public string Id { get; set; }
        public string ShowId { get; set; }
        public string TheaterId { get; set; }
        public string OrganizationId { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }

        public int Score
        {
            get { return _score; }
            set
            {
                if (_score == value)
                    return;
                _score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Score)));
            }
        }

        [Ignore]
        public Show Show { get; set; }
        [Ignore]
        public Theater Theater { get; set; }
        [Ignore]
        public Organization Organization { get; set; }

        public string DayOfWeek => DateTimeExtensions.DayOfWeek(Date);
        public string MonthName => Date.MonthName();
        public string DayAndMonth => $"{Date.Day} {Date.MonthNameWithPreposition()}";
    }
}
