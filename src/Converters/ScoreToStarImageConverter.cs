using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX.Converters
{
    /// <summary>
    /// A score to one star's image. The parameter is the star's number: "1" to "5" in the lists,
    /// "11" to "15" in the rating popup, where 10 is taken off.
    /// </summary>
    public class ScoreToStarImageConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int.TryParse(parameter as string, out var star);
            if (star > 10)
                star -= 10;
            var score = value is int number ? number : 0;
            return score >= star ? "ic_star_active" : "ic_star_disable";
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
