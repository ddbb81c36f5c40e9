/*
 * Turns a page's element tree into indented text and records a callback for each tappable view or
 * button, each list row and each map pin, in the order they are met. Read starts a fresh Screen
 * for one page. Walk dispatches on the element's kind and recurses into its logical children.
 * WalkList and Row handle list headers, groups and cells. A Screen reflects only the page state it
 * was read from, so the caller reads a new one after each gesture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Example
{
    /// <summary>
    /// Reads what the current screen shows, as a phone's user would see it: the page title, the
    /// visible texts, list rows, and a number for each thing that can be tapped.
    /// </summary>
    public class Screen
    {
        readonly StringBuilder _text = new StringBuilder();
        /// <summary>
        /// The printed number of an entry is its list Count just after it is added, so "[tap 3]" is
        /// index 2.
        /// </summary>
        public readonly List<Action> Taps = new List<Action>();
        public readonly List<Action> Rows = new List<Action>();
        public readonly List<Xamarin.Forms.Maps.Pin> Pins = new List<Xamarin.Forms.Maps.Pin>();

        /// <summary>
        /// A master-detail page leads to its menu while IsPresented is set and to its detail
        /// otherwise. A navigation page leads to its top page. This repeats until a page of another
        /// kind is reached.
        /// </summary>
        public static Page CurrentPage(Page page)
        {
            switch (page)
            {
                case Xamarin.Forms.MasterDetailPage master:
                    return CurrentPage(master.IsPresented ? master.Master : master.Detail);
                case NavigationPage navigation:
                    return CurrentPage(navigation.CurrentPage);
                default:
                    return page;
            }
        }

        public static Screen Read(Page page)
        {
            var screen = new Screen();
            screen._text.AppendLine($"== {page.Title} ==");
            screen.Walk(page, 0);
            return screen;
        }

        public override string ToString() => _text.ToString();

        /// <summary>
        /// Blank or null text is skipped. Otherwise the text is indented two spaces per depth and
        /// its line breaks become " / ", so depth 2 with "a\nb" prints "    a / b".
        /// </summary>
        void Line(int depth, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                _text.Append(' ', depth * 2).AppendLine(text.Replace("\n", " / "));
        }

        void Walk(Element element, int depth)
        {
            // A hidden element returns before anything is recorded, so none of its children is
            // numbered either.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            // Only the first tap recognizer is fired. The element still reaches the switch, so a
            // tappable label prints both a tap line and its text.
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps != null && taps.Count > 0)
            {
                Taps.Add(() => taps[0].SendTapped((View)element));
                Line(depth, $"[tap {Taps.Count}] {Describe(element)}");
            }
            switch (element)
            {
                case Button button:
                    Taps.Add(button.SendClicked);
                    Line(depth, $"[tap {Taps.Count}] button {button.Text}");
                    return;
                case Entry entry:
                    Line(depth, $"[entry] {entry.Text}");
                    return;
                case Label label:
                    Line(depth, label.Text ?? label.FormattedText?.ToString());
                    return;
                case Map map:
                    // A null VisibleRegion leaves the numbers blank in the printed line.
                    Line(depth, $"map at {map.VisibleRegion?.Center.Latitude:0.####},{map.VisibleRegion?.Center.Longitude:0.####} radius {map.VisibleRegion?.Radius.Kilometers:0.#} km");
                    foreach (var pin in map.Pins)
                    {
                        Pins.Add(pin);
                        Line(depth + 1, $"[pin {Pins.Count}] {pin.Label}");
                    }
                    return;
                case XamForms.Controls.Calendar calendar:
                    Line(depth, "calendar, days with sessions: " + string.Join(" ", (calendar.SpecialDates ?? new List<XamForms.Controls.SpecialDate>()).Select(d => d.Date.ToString("yyyy-MM-dd"))));
                    return;
                case ListView list:
                    WalkList(list, depth);
                    return;
            }
            // The cases above return, so the children of buttons, entries, labels, maps, calendars
            // and lists are not walked here.
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, depth + 1);
        }

        static string Describe(Element element)
        {
            // This looks only at the element itself or its direct children. It takes a label's
            // text first, then a file image's name, then the type name.
            var image = element as Image ?? (element as Layout)?.Children.OfType<Image>().FirstOrDefault();
            var label = element as Label ?? (element as Layout)?.Children.OfType<Label>().FirstOrDefault();
            return label?.Text ?? (image?.Source as FileImageSource)?.File ?? element.GetType().Name;
        }

        void WalkList(ListView list, int depth)
        {
            if (list.HeaderElement != null)
                Walk(list.HeaderElement, depth + 1);
            var items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    // A group header is walked only when it is a ViewCell; the group's rows follow
                    // it.
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    if (group.HeaderContent is ViewCell header)
                        Walk(header.View, depth + 1);
                    for (var i = 0; i < group.Count; i++)
                        Row(list, depth, group[i], g, i);
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                    Row(list, depth, items[i], -1, i);
            }
        }

        void Row(ListView list, int depth, Cell cell, int group, int index)
        {
            // The closure captures group and index. A group of -1 marks an ungrouped list and
            // selects the one-level overload.
            Rows.Add(() =>
            {
                if (group < 0)
                    list.NotifyRowTapped(index, cell);
                else
                    list.NotifyRowTapped(group, index, cell);
            });
            Line(depth + 1, $"[row {Rows.Count}]");
            // Any cell other than a ViewCell or TextCell prints only its row marker.
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, depth + 2);
            else if (cell is TextCell textCell)
                Line(depth + 2, textCell.Text);
        }
    }
}
