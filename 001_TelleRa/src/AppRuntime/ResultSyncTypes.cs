/*
 * Three policies for syncing results, each tagged with a Description attribute that holds its
 * display label.
 */
using System.ComponentModel;
namespace TelleRa.AppRuntime
{
    public enum ResultSyncTypes
    {
        [Description("Sync Never")]
        NeverSyncResults = 0,
        [Description("Sync Always")]
        AlwaysSyncResults = 1,
        [Description("Sync If Modified")]
        SyncOnlyModified = 2
    }
}
