/*
 * Gives true only for a string with at least one character, so a string of spaces counts as true.
 * Null, empty text and non-string values such as a number give false. It converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.Base.Converters
{
    /// <summary>
    /// True when the value is a string with text; usable as {c:NonEmptyStringBooleanConverter}.
    /// </summary>
    public class NonEmptyStringBooleanConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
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
