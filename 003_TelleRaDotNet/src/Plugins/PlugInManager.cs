/*
 * Desktop plugin contract: a plugin reports its identity and the context locations it serves,
 * supplies menu items for a location and parent item, is told when menus open, runs a chosen item
 * with a context value and parent form, and is shut down. Every call except the property getters
 * receives the database connection.
 */
#define MFWINAPI
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Plugins
{
    /// <summary>
    /// Byte enum; MainMenu is zero, the others follow from 1.
    /// </summary>
    public enum PluginContextLocation : byte
    {
        MainMenu = 0,
        Apps,
        AppHistory,
        Projects,
        EnterpriseData,
        Users,
        Server,
        Objects
    }

    public interface MFDesktopPluginInterface
    {
        string Name { get; }
        string Version { get; }
        string UniqueID { get; }
        List<PluginContextLocation> AvailableContexts { get; }

        List<PluginMenuItem> GetMenus(DBConnection Connection, PluginContextLocation ContextLocation, PluginMenuItem ParentMenuItem);
        void MenusOpening(DBConnection Connection, PluginContextLocation ContextLocation, PluginMenuItem SelectedMenu, object ContextValue);
        void Execute(DBConnection Connection, PluginContextLocation ContextLocation, PluginMenuItem SelectedMenuItem, object ContextValue, Form ParentForm);
        void Shutdown(DBConnection Connection);
    }
}
