using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa.DotNet;
using System.Drawing;

namespace TelleRa.DotNet.Plugins
{
    /// <summary>
    /// Represents a single item in the Tools menu that is added by a plug-in.
    /// </summary>
    public class PluginMenuItem
    {
        private string uniqueID;
        private Bitmap icon;
        private string displayText;
        private object tag;
        private List<PluginMenuItem> subMenus;
        internal string pluginID;
        private bool enabled = true;
        private bool visible = true;


        /// <summary>
        /// Returns the unique ID provided when the menu item was created.
        /// </summary>
        public string UniqueID
        {
            get
            {
                return (uniqueID);
            }
        }


        /// <summary>
        /// Defines a new Menu Plug-in item.
        /// </summary>
        /// <param name="UniqueID">A string that uniquely identifies this menu item.  It is used by the plug-in to determine which menu item was selected by the user.</param>
        /// <param name="DisplayText">A string containing the text that should be shown on the menu for this item.</param>
        /// <param name="Icon">An icon that should be associated with the menu item. Set to null if no icon should be associated.</param>
        public PluginMenuItem(string UniqueID, string DisplayText, Bitmap Icon = null)
        {
            uniqueID = UniqueID;
            displayText = DisplayText;
            // Separators ("-") never carry an icon, even when one is passed.
            if(displayText != "-") icon = Icon;
            tag = null;       
        }

        /// <summary>
        /// Gets (or sets) the text to show on the menu.  Use a "-" to create a separator (a horizontal line to separate menus on the Tools menu)
        /// </summary>
        public string DisplayText
        {
            get
            {
                return (displayText);
            }
            set
            {
                // A separator cannot become a normal item, because its icon was dropped at
                // construction; a normal item can still be turned into a separator.
                if ((displayText == "-") && (value != "-")) throw new Exception("Menu items that are created as separators cannot have their display text changed.");
                displayText = value;
            }
        }

        /// <summary>
        /// Gets (or sets) an icon to associate with the menu item.
        /// </summary>
        public Bitmap Icon
        {
            get
            {
                return (icon);
            }
            set
            {
                icon = value;
            }
        }


        /// <summary>
        /// Returns True if arbitrary code should be executed when the menu is performed, which is the case when the item has no sub-menus.
        /// </summary>
        public bool DoesExecute
        {
            get
            {
                return (subMenus == null);
            }
        }

        
        /// <summary>
        /// Gets (or sets) a custom tag object that can be associated with this menu item.  This items will not be saved when saving the navigator description file.
        /// </summary>
        public object Tag
        {
            get
            {
                return (tag);
            }
            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Gets (or sets) whether this item is enabled.  By default, a new menu item is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return (enabled);
            }
            set
            {
                enabled = value;
            }
        }

       /// <summary>
        /// Gets (or sets) whether this item is visible.  By default, a new menu item is visible.
       /// </summary>
        public bool Visible
        {
            get
            {
                return (visible);
            }
            set
            {
                visible = value;
            }
        }

       /// <summary>
       /// Create a collection of sub-menus (submenus of submenus are not allowed) and set them for this item.  An item may contain either arbitrary to be executed when selected OR a list of sub-menus, but not both.
       /// </summary>
       public List<PluginMenuItem> SubMenus
        {
            get
            {
                return (subMenus);
            }
            set
            {
                if (subMenus != null)
                {
                    // Tags of the old submenus are cleared before they are replaced.
                    foreach (PluginMenuItem subItem in subMenus)
                    {
                        subItem.tag = null;
                    }
                }

                // An empty list is stored as null, so DoesExecute is true both for null and for an
                // empty list.
                if ((value != null) && (value.Count == 0))
                {
                    subMenus = null;
                    return;
                }
                subMenus = value;

            }
        }

        /// <summary>
        /// Retrieves a sub-menu given a matching unique ID.  Exhaustively searches all submenus.  (Checks the sub-menus to this one too)
        /// </summary>
        /// <param name="MenuID">The unique ID of this menu to search for</param>
        /// <returns>A PluginMenu or null if not found</returns>
        public PluginMenuItem FindMenu(string MenuID)
        {
            // A depth-first search that checks this item first, then the submenus in order, and
            // returns the first match.
            if (uniqueID == MenuID) return (this);

            if (subMenus != null)
            {
                foreach (PluginMenuItem item in subMenus)
                {
                    PluginMenuItem result = item.FindMenu(MenuID);
                    if (result != null) return (result);
                }
            }


            return (null);
        }


        /// <summary>
        /// Loads a menu based on the tag stored in this PluginMenuItem
        /// </summary>
        /// <param name="TargetItem">PluginMenuItem to load the .NET menu from</param>
        /// <param name="TargetDotNetMenu">Target .NET menu to create or to load the menu into</param>
        private ToolStripItem CreateDotNetMenu(PluginMenuItem TargetItem, System.Windows.Forms.ToolStripMenuItem TargetDotNetMenu, ToolStripItemClickedEventHandler SubMenuItemClickedHandler)
        {
            ToolStripItem menuItem = null;

            if (TargetItem.displayText == "-")
            {
                menuItem = new ToolStripSeparator();
            }
            else
            {
                menuItem = new ToolStripMenuItem(TargetItem.displayText);
                if (TargetItem.icon != null)
                {
                    menuItem.Image = TargetItem.icon;
                }
                else
                {
                    // Items without an icon get a blank image so their text stays aligned with
                    // items that have icons.
                    menuItem.Image = TelleRa.DotNet.Controls.GraphicCache.ImageBlankImage;
                }
            }
            menuItem.Enabled = TargetItem.enabled;
            menuItem.Visible = TargetItem.visible;
            // The tag points back to the plug-in item so click handlers can tell which item was
            // chosen.
            menuItem.Tag = TargetItem;
            try
            {
                // A null pluginID or UniqueID throws here; the item then gets a name built from a
                // new GUID instead.
                menuItem.Name = "mfplugin_" + TargetItem.pluginID.ToString() + "_" + TargetItem.UniqueID.ToString();
            }
            catch
            {
                menuItem.Name = "mfplugin_" + Utility.CreateGuid(true);
            }

            if(TargetDotNetMenu != null)  TargetDotNetMenu.DropDownItems.Add(menuItem);


            if (TargetItem.subMenus != null)
            {
                if (TargetItem.subMenus.Count > 0)
                {
                    // Separators cannot hold submenus, so their submenus are ignored.
                    if (menuItem is ToolStripMenuItem)
                    {
                        foreach (PluginMenuItem subItem in TargetItem.subMenus)
                        {
                            CreateDotNetMenu(subItem, (ToolStripMenuItem)menuItem, SubMenuItemClickedHandler);
                        }
                        ((ToolStripMenuItem)menuItem).DropDownItemClicked += SubMenuItemClickedHandler;
                    }


                }
            }

            return (menuItem);

        }


        internal ToolStripItem CreateRootMenu(ToolStripItemClickedEventHandler SubMenuItemClickedHandler)
        {
            return(CreateDotNetMenu(this, null, SubMenuItemClickedHandler));

        }

        /// <summary>
        /// Only the text, enabled and visible state are refreshed; the icon and submenus are left
        /// unchanged.
        /// </summary>
        internal void UpdateMenu(ToolStripItem Menu)
        {
            if ((Menu is ToolStripMenuItem))
            {
                ToolStripMenuItem mnu = (ToolStripMenuItem)Menu;

                mnu.Text = displayText;
                mnu.Enabled = enabled;
                mnu.Visible = visible;


            }
        }
    }

}
