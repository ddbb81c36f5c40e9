using System.Collections.Generic;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// A named group of menu entries.
    /// </summary>
    public class ListItemCollection : List<ListItem>
    {
        public string Name { get; set; }
    }
}
