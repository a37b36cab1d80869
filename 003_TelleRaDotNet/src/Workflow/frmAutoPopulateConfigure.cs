/*
 * Edits an Auto Populate line. The constructor loads the config through the workflow's database
 * connection, binds a criteria editor to it and fills a two-column grid that maps attributes of
 * the chosen object to steps. Choosing another object in the editor clears the grid and reloads
 * the attribute choices from that object. RealizeChanges requires an object, non-empty criteria
 * and at least one mapping row, then stores everything as the new parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures an Auto Populate line: the criteria finding the item and which of its attributes
	/// go into which steps.
	/// </summary>
	public class frmAutoPopulateConfigure : frmFunctionConfigure
	{
		private AutoPopulateConfig config;
		private CommonCriteriaEditor cc;
		private DataGridView gridColumns;
		private CheckBox chkRemoteQuery;

		public frmAutoPopulateConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Auto Populate")
		{
			config = AutoPopulateConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
			cc = AddField(null, new CommonCriteriaEditor());
			cc.Size = new Size(460, 200);
			cc.ObjectCaption = "Populate from an item of type...";
			cc.Bind(Workflow.DBConnection, Workflow.TaskDesigner, true, false, config.Criteria, null);
			cc.ObjectSelected += new EventHandler(cc_ObjectSelected);
			gridColumns = AddList("Attribute", "Step");
			AddRows(gridColumns, config.ColumnNames, config.StepNames);
			SetChoices(gridColumns, 0, Attributes(cc.ObjectName), true);
			SetChoices(gridColumns, 1, StepNames(), true);
			chkRemoteQuery = AddCheck("Run the query on the &server", config.RemoteQuery);
		}

		/// <summary>
		/// The attribute names of the object, none when it is not found.
		/// </summary>
		private List<string> Attributes(string ObjectName)
		{
			List<string> columns = new List<string>();
			// The lock makes the existence check and the column read one step against other code
			// that locks the same connection object.
			lock (workflow.DBConnection)
			{
				// A null name, for example before any object is chosen, or a name the database
				// does not know gives an empty list instead of an error.
				if (ObjectName != null && workflow.DBConnection.HasObject(ObjectName))
				{
					ObjectInfo oi = workflow.DBConnection.GetObjectInfo(ObjectName, true);
					for (int i = 0, count = oi.ColumnCount; i < count; i++)
						columns.Add(oi[i].ColumnName);
				}
			}
			return columns;
		}

		private void cc_ObjectSelected(object sender, EventArgs e)
		{
			// The existing rows are dropped because they name attributes of the previously
			// selected object.
			gridColumns.Rows.Clear();
			SetChoices(gridColumns, 0, Attributes(cc.ObjectName), false);
		}

		protected override void RealizeChanges()
		{
			if (cc.ObjectName == null) throw new Exception("Please choose the object to populate the steps from.");
			if (cc.Criteria == null || cc.Criteria.IsEmpty) throw new Exception("Please specify the criteria to find the item.");
			List<string>[] mappings = GetRows(gridColumns);
			// An empty grid is refused. Index 0 holds the attribute column, and index 1 holds the
			// step column.
			if (mappings[0].Count == 0) throw new Exception("Please choose the attributes and the steps to put them into.");
			config.Criteria = cc.Criteria;
			// This check runs after config.Criteria is assigned. If it throws, workflow.Parameters
			// still holds the previous bytes.
			AuthoringUtility.ConfirmCriteria(config.Criteria, workflow.ParentTask);
			config.SetColumnMappings(mappings[0], mappings[1]);
			config.RemoteQuery = chkRemoteQuery.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
