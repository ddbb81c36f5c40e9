/*
 * Maps true to the orange tab background. Anything else, whether false, null or a non-bool value,
 * gives white. As a markup extension it hands back itself, and it converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.Base.Converters
{
    /// <summary>
    /// A tab's selected flag to its background: orange when selected, else white.
    /// </summary>
    public class ButtonBackGroundColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? Color.FromHex("#f67a3c") : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
