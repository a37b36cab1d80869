/*
 * Builds the Get Map form from the stored GetMapConfig and writes every field back into the
 * workflow's Parameters on save. The system-settings check box drives whether the two key combos
 * can be edited. The same handler runs once at the end of the constructor to set their starting
 * state. The map's target photo step is the only required value.
 */
using System;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Get Map line: the map's centre, type, zoom and size (each typed or from a
	/// step), the photo step receiving it and the Google keys to use.
	/// </summary>
	public class frmGetMapConfigure : frmFunctionConfigure
	{
		private GetMapConfig config;
		private CommonStepCombo cmbLatitude, cmbLongitude, cmbMapType, cmbZoom;
		private NumericUpDown udWidth, udHeight;
		private TextBox txtFeatures;
		private CommonStepCombo cmbTarget;
		private CheckBox chkSystemSettings;
		private CommonStepCombo cmbAPIKey, cmbSigningKey;

		public frmGetMapConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Get Map")
		{
			config = GetMapConfig.GetConfig(Workflow.Parameters);
			cmbLatitude = AddValue("Centre &latitude:", Convert.ToString(config.CenterLatitude));
			cmbLongitude = AddValue("Centre l&ongitude:", Convert.ToString(config.CenterLongitude));
			cmbMapType = AddValue("Map &type (roadmap, satellite, terrain, hybrid):", config.MapType);
			cmbZoom = AddValue("&Zoom:", config.Zoom);
			// Width and height are whole numbers from 1 to 2048, so the int casts in
			// RealizeChanges lose nothing.
			udWidth = AddNumber("&Width:", config.SizeWidth, 1, 2048, 0);
			udHeight = AddNumber("&Height:", config.SizeHeight, 1, 2048, 0);
			txtFeatures = AddText("&Custom feature parameters:", config.CustomFeatureParameters, false);
			cmbTarget = AddStep("Put the map into the &photo step:", config.TargetMapStep, ResultType.Photo);
			chkSystemSettings = AddCheck("Use the Google keys of the &system settings", config.UseSystemSettings);
			// The handler reads cmbAPIKey and cmbSigningKey, which are created only on the next
			// lines. That is why the initial state is applied by the explicit call below rather
			// than here.
			chkSystemSettings.CheckedChanged += new EventHandler(chkSystemSettings_CheckedChanged);
			cmbAPIKey = AddValue("Google &API key:", config.GoogleAPIKey);
			cmbSigningKey = AddValue("Google secret si&gning key:", config.GoogleSecretSigningKey);
			// Called directly after both key combos exist, so the keys start disabled when the
			// stored config already uses the system settings.
			chkSystemSettings_CheckedChanged(null, null);
		}

		private void chkSystemSettings_CheckedChanged(object sender, EventArgs e)
		{
			cmbAPIKey.Enabled = cmbSigningKey.Enabled = !chkSystemSettings.Checked;
		}

		protected override void RealizeChanges()
		{
			if (cmbTarget.StepName == null) throw new Exception("Please choose the step to put the map into.");
			// This runs before any config field is assigned, so if it throws, the stored settings
			// are unchanged.
			AuthoringUtility.ConfirmStepReferences(txtFeatures.Text, workflow.ParentTask, true);
			// A blank centre coordinate is stored as null, while a blank map type or zoom is
			// stored as the empty string it came in as.
			config.CenterLatitude = cmbLatitude.Value.Length == 0 ? null : cmbLatitude.Value;
			config.CenterLongitude = cmbLongitude.Value.Length == 0 ? null : cmbLongitude.Value;
			config.MapType = cmbMapType.Value;
			config.Zoom = cmbZoom.Value;
			config.SizeWidth = (int)udWidth.Value;
			config.SizeHeight = (int)udHeight.Value;
			config.CustomFeatureParameters = txtFeatures.Text;
			config.TargetMapStep = cmbTarget.StepName;
			config.UseSystemSettings = chkSystemSettings.Checked;
			// With system settings in use, any typed keys are dropped to empty strings rather than
			// saved alongside the flag.
			config.GoogleAPIKey = chkSystemSettings.Checked ? "" : cmbAPIKey.Value;
			config.GoogleSecretSigningKey = chkSystemSettings.Checked ? "" : cmbSigningKey.Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
