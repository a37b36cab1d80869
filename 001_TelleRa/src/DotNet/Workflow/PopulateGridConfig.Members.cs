/*
 * Holds the settings of the Populate Grid function as plain properties, plus two private fields
 * for search criteria and an external connection. GetConfig builds an object by passing the
 * serialized parameter bytes to the base class's generic GetConfig.
 */
using System.Collections.Generic;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Populate Grid function: which grid, where its rows come from (QueryMode, see PopGrid_QueryMode) and which columns are filled.
    /// </summary>
    public partial class PopulateGridConfig : WorkflowFunctionConfig
    {
        public string GridStep { get; set; } = "";
        public int QueryMode { get; set; }
        public string SQL { get; set; } = "";
        public bool RemoteQuery { get; set; }
        public bool ClearFirst { get; set; }
        public string SortColumn { get; set; } = "";
        public List<string> RetrievalColumns { get; set; } = new List<string>();
        public List<string> GridColumns { get; set; } = new List<string>();
        MFCriteria searchCriteria;
        ExternalDBConnectionInfo externalConnection;

        PopulateGridConfig()
        {
        }

        PopulateGridConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static PopulateGridConfig GetConfig(byte[] Parameters)
        {
            // Unlike the AutoPopulate, UpdateED and DeleteED overloads that take a DBConnection,
            // nothing here supplies an empty criteria when searchCriteria is unset.
            return GetConfig<PopulateGridConfig>(Parameters);
        }
    }
}
