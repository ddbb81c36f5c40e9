/*
 * Builds the side menu model: Init loads grouped list items from an embedded XML resource by name
 * and publishes them through MenuItems.
 */
namespace Seltarel.FX.PageModels {
    using FreshMvvm;
    using System.Collections.Generic;
    using Base;
    using Base.Models;
    using Base.Helpers;
    
    public class MenuPageModel : FreshBasePageModel {
        List<ListItemCollection> _menuItems;

        public List<ListItemCollection> MenuItems {
            get { return _menuItems; }
            private set {
                // Equals on lists compares references, so each newly loaded list raises a change
                // notification.
                if(Equals(MenuItems, value)) {
                    return;
                }
                _menuItems = value;
                RaisePropertyChanged(nameof(MenuItems));
            }
        }

        public override void Init(object initData) {
            base.Init(initData);
            MenuItems = ResourcesHelper.LoadListItemCollectionFromXmlResource("Seltarel.FX.Resources.MenuItems.xml");
        }
    }
}
