namespace Seltarel.Base.Models
{
    /// <summary>
    /// A menu entry: Action is the full type name of the page model it opens, CustomData its data.
    /// </summary>
    public class ListItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Action { get; set; }
        public string CustomData { get; set; }
    }
}
