using Seltarel.FX.Controls;
using Xamarin.Forms;

namespace Seltarel.FX.Helpers
{
    public static class PopupHelper
    {
        /// <summary>
        /// Opens a popup with a title, an optional message, the given contents and a close button
        /// over the page's dimmed content. heightRatio is the popup's share of the page height.
        /// </summary>
        public static void ShowPopup(Page page, string title, View contents, View disableLayout, string message = null,
            double heightRatio = 0.5, string acceptButtonText = null, string closeButtonText = null)
        {
            // The pages that open popups hold their content in a PopupLayout.
            var popupLayout = (PopupLayout)((ContentPage)page).Content;
            var popup = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(15),
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Center
            };
            if (page.Height > 0)
                popup.HeightRequest = page.Height * heightRatio;
            popup.Children.Add(new Label { Text = title, Style = (Style)Application.Current.Resources["NormalBoldTitleTextStyle"] });
            if (!string.IsNullOrEmpty(message))
                popup.Children.Add(new Label { Text = message, Style = (Style)Application.Current.Resources["NormalTextStyle"] });
            var closeButton = new Button { Text = closeButtonText ?? acceptButtonText, Style = (Style)Application.Current.Resources["OrangeButtonStyle"] };
            closeButton.Clicked += (sender, e) =>
            {
                popupLayout.DismissPopup();
                disableLayout.IsVisible = false;
            };
            popup.Children.Add(closeButton);

            disableLayout.IsVisible = true;
            popupLayout.ShowPopup(popup, contents, popup.Children.Count - 1);
        }
    }
}
