/*
 * Edits a Delete Enterprise Data line. A criteria editor bound to the workflow's database
 * connection and task designer holds the object and the criteria. OK requires both before
 * confirming the criteria against the task and writing the settings back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Delete Enterprise Data line: the criteria of the items to delete.
	/// </summary>
	public class frmDeleteEDConfigure : frmFunctionConfigure
	{
		private DeleteEDConfig config;
		private CommonCriteriaEditor cc;
		private CheckBox chkMultiple;
		private CheckBox chkRemoteQuery;

		public frmDeleteEDConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Delete Enterprise Data")
		{
			config = DeleteEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
			cc = AddField(null, new CommonCriteriaEditor());
			// Because it is added without a caption, the editor spans both columns of the field
			// table.
			cc.Size = new Size(460, 200);
			cc.ObjectCaption = "Delete an item of type...";
			cc.Bind(Workflow.DBConnection, Workflow.TaskDesigner, true, false, config.Criteria, null);
			chkMultiple = AddCheck("Delete &all the items that match the criteria", config.AllowMultipleDeletes);
			chkRemoteQuery = AddCheck("Delete on the &server", config.RemoteQuery);
		}

		protected override void RealizeChanges()
		{
			if (cc.ObjectName == null) throw new Exception("Please choose the object to delete an item of.");
			if (cc.Criteria == null || cc.Criteria.IsEmpty) throw new Exception("Please specify the criteria to find the items to delete.");
			config.Criteria = cc.Criteria;
			// The criteria are assigned before AuthoringUtility.ConfirmCriteria runs; if that call
			// throws, the workflow's parameters are not rewritten.
			AuthoringUtility.ConfirmCriteria(config.Criteria, workflow.ParentTask);
			config.AllowMultipleDeletes = chkMultiple.Checked;
			config.RemoteQuery = chkRemoteQuery.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
