using Xamarin.Forms;

namespace Seltarel.Base.Helpers
{
    /// <summary>
    /// A Label for the shows' HTML descriptions: the platform renders its text as HTML.
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
