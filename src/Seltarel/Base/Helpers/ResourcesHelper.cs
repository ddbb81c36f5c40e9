using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Seltarel.Base.Models;

namespace Seltarel.Base.Helpers
{
    public static class ResourcesHelper
    {
        /// <summary>
        /// Reads the menu from an embedded XML resource of this assembly: each Group element
        /// gives a named collection, each Item in it a ListItem.
        /// </summary>
        public static List<ListItemCollection> LoadListItemCollectionFromXmlResource(string resourceName)
        {
            using (var stream = typeof(ResourcesHelper).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                var document = XDocument.Load(stream);
                return document.Root.Elements("Group").Select(group =>
                {
                    var collection = new ListItemCollection { Name = (string)group.Attribute("Name") };
                    collection.AddRange(group.Elements("Item").Select(item => new ListItem
                    {
                        Title = (string)item.Attribute("Title"),
                        Icon = (string)item.Attribute("Icon"),
                        Action = (string)item.Attribute("Action"),
                        CustomData = (string)item.Attribute("CustomData")
                    }));
                    return collection;
                }).ToList();
            }
        }
    }
}
