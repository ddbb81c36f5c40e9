// Stand-in for the XamForms.Controls.Calendar package: a Calendar with no rendering, its bindable properties and SelectDate to mimic a tap.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// Nothing is drawn and no property has a change callback, so setting colours, widths, StartDay
    /// or SpecialDates only stores the value, whereas in the package such changes restyle or
    /// rebuild the day buttons.
    /// </summary>
    public class Calendar : ContentView
    {
        public static readonly BindableProperty TitleLabelTextColorProperty =
            BindableProperty.Create(nameof(TitleLabelTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty TitleLeftArrowTextColorProperty =
            BindableProperty.Create(nameof(TitleLeftArrowTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty TitleRightArrowTextColorProperty =
            BindableProperty.Create(nameof(TitleRightArrowTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty WeekdaysBackgroundColorProperty =
            BindableProperty.Create(nameof(WeekdaysBackgroundColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty WeekdaysTextColorProperty =
            BindableProperty.Create(nameof(WeekdaysTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DatesBackgroundColorProperty =
            BindableProperty.Create(nameof(DatesBackgroundColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DatesBackgroundColorOutsideMonthProperty =
            BindableProperty.Create(nameof(DatesBackgroundColorOutsideMonth), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DatesTextColorProperty =
            BindableProperty.Create(nameof(DatesTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DatesTextColorOutsideMonthProperty =
            BindableProperty.Create(nameof(DatesTextColorOutsideMonth), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DisabledBorderColorProperty =
            BindableProperty.Create(nameof(DisabledBorderColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty SelectedBorderColorProperty =
            BindableProperty.Create(nameof(SelectedBorderColor), typeof(Color), typeof(Calendar), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(Calendar), 1);

        public static readonly BindableProperty DisabledBorderWidthProperty =
            BindableProperty.Create(nameof(DisabledBorderWidth), typeof(int), typeof(Calendar), 1);

        public static readonly BindableProperty SelectedBorderWidthProperty =
            BindableProperty.Create(nameof(SelectedBorderWidth), typeof(int), typeof(Calendar), 3);

        public static readonly BindableProperty StartDayProperty =
            BindableProperty.Create(nameof(StartDay), typeof(DayOfWeek), typeof(Calendar), DayOfWeek.Sunday);

        public static readonly BindableProperty SpecialDatesProperty =
            BindableProperty.Create(nameof(SpecialDates), typeof(List<SpecialDate>), typeof(Calendar), null);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty DateCommandProperty =
            BindableProperty.Create(nameof(DateCommand), typeof(ICommand), typeof(Calendar), null);

        public Color TitleLabelTextColor
        {
            get { return (Color)GetValue(TitleLabelTextColorProperty); }
            set { SetValue(TitleLabelTextColorProperty, value); }
        }

        public Color TitleLeftArrowTextColor
        {
            get { return (Color)GetValue(TitleLeftArrowTextColorProperty); }
            set { SetValue(TitleLeftArrowTextColorProperty, value); }
        }

        public Color TitleRightArrowTextColor
        {
            get { return (Color)GetValue(TitleRightArrowTextColorProperty); }
            set { SetValue(TitleRightArrowTextColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color WeekdaysBackgroundColor
        {
            get { return (Color)GetValue(WeekdaysBackgroundColorProperty); }
            set { SetValue(WeekdaysBackgroundColorProperty, value); }
        }

        public Color WeekdaysTextColor
        {
            get { return (Color)GetValue(WeekdaysTextColorProperty); }
            set { SetValue(WeekdaysTextColorProperty, value); }
        }

        public Color DatesBackgroundColor
        {
            get { return (Color)GetValue(DatesBackgroundColorProperty); }
            set { SetValue(DatesBackgroundColorProperty, value); }
        }

        public Color DatesBackgroundColorOutsideMonth
        {
            get { return (Color)GetValue(DatesBackgroundColorOutsideMonthProperty); }
            set { SetValue(DatesBackgroundColorOutsideMonthProperty, value); }
        }

        public Color DatesTextColor
        {
            get { return (Color)GetValue(DatesTextColorProperty); }
            set { SetValue(DatesTextColorProperty, value); }
        }

        public Color DatesTextColorOutsideMonth
        {
            get { return (Color)GetValue(DatesTextColorOutsideMonthProperty); }
            set { SetValue(DatesTextColorOutsideMonthProperty, value); }
        }

        public Color DisabledBackgroundColor
        {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }

        public Color DisabledBorderColor
        {
            get { return (Color)GetValue(DisabledBorderColorProperty); }
            set { SetValue(DisabledBorderColorProperty, value); }
        }

        public Color DisabledTextColor
        {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }

        public Color SelectedBorderColor
        {
            get { return (Color)GetValue(SelectedBorderColorProperty); }
            set { SetValue(SelectedBorderColorProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int DisabledBorderWidth
        {
            get { return (int)GetValue(DisabledBorderWidthProperty); }
            set { SetValue(DisabledBorderWidthProperty, value); }
        }

        public int SelectedBorderWidth
        {
            get { return (int)GetValue(SelectedBorderWidthProperty); }
            set { SetValue(SelectedBorderWidthProperty, value); }
        }

        public DayOfWeek StartDay
        {
            get { return (DayOfWeek)GetValue(StartDayProperty); }
            set { SetValue(StartDayProperty, value); }
        }

        public List<SpecialDate> SpecialDates
        {
            get { return (List<SpecialDate>)GetValue(SpecialDatesProperty); }
            set { SetValue(SpecialDatesProperty, value); }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public ICommand DateCommand
        {
            get { return (ICommand)GetValue(DateCommandProperty); }
            set { SetValue(DateCommandProperty, value); }
        }

        // Mimics a user's tap on a day: selects it, then runs DateCommand with the date if it can run.
        public void SelectDate(DateTime date)
        {
            // A tap in the package also raises the DateClicked event; here only SelectedDate is
            // set and DateCommand run.
            SelectedDate = date;

            var command = DateCommand;
            if (command != null && command.CanExecute(date))
            {
                command.Execute(date);
            }
        }
    }
}
