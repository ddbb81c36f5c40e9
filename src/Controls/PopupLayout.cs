using Xamarin.Forms;

namespace Seltarel.FX.Controls
{
    /// <summary>
    /// Holds a page's content and shows one popup over it. The popup borrows the page's own
    /// contents view while it is open and gives it back, hidden, when dismissed.
    /// </summary>
    public class PopupLayout : ContentView
    {
        View _content;
        View _popup;
        View _popupContents;
        Layout<View> _contentsParent;
        int _contentsIndex;

        public bool IsPopupActive => _popup != null;

        /// <summary>
        /// Sets the padding that the contents view keeps inside the popup.
        /// </summary>
        public void Init(View popupContents, Thickness padding)
        {
            if (popupContents is Layout layout)
                layout.Padding = padding;
        }

        /// <summary>
        /// Shows the popup over the content; contents, when given, moves into the popup at
        /// contentsIndex of its layout.
        /// </summary>
        public void ShowPopup(Layout<View> popup, View contents = null, int contentsIndex = 0)
        {
            DismissPopup();
            if (contents != null)
            {
                _popupContents = contents;
                _contentsParent = contents.Parent as Layout<View>;
                _contentsIndex = _contentsParent?.Children.IndexOf(contents) ?? -1;
                _contentsParent?.Children.Remove(contents);
                popup.Children.Insert(contentsIndex, contents);
                contents.IsVisible = true;
            }
            _content = Content;
            _popup = popup;
            Content = new Grid { Children = { _content, popup } };
        }

        public void DismissPopup()
        {
            if (_popup == null)
                return;
            ((Grid)Content).Children.Clear();
            Content = _content;
            if (_popupContents != null)
            {
                ((Layout<View>)_popup).Children.Remove(_popupContents);
                _popupContents.IsVisible = false;
                _contentsParent?.Children.Insert(_contentsIndex, _popupContents);
            }
            _popup = null;
            _popupContents = null;
        }
    }
}
