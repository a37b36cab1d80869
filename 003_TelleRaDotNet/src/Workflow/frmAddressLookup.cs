/*
 * Edits the settings of an Address Lookup line. The constructor reads the stored config from the
 * workflow's parameters and fills the lookup-type list, three step pickers and two key fields from
 * it. The system-settings check box decides whether the key fields can be edited. RealizeChanges
 * checks the chosen steps, copies the controls back into the same config object and stores it,
 * serialized, as the workflow's new parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures an Address Lookup line: which way to look up, the address and coordinate steps
	/// and the Google keys to use.
	/// </summary>
	public class frmAddressLookup : frmFunctionConfigure
	{
		private AddressLookupConfig config;
		private ComboBox cmbLookupType;
		private CommonStepCombo cmbAddress, cmbLatitude, cmbLongitude;
		private CheckBox chkSystemSettings;
		private CommonStepCombo cmbAPIKey, cmbSigningKey;

		public frmAddressLookup(LibraryWorkflow Workflow)
			: base(Workflow, "Address Lookup")
		{
			config = AddressLookupConfig.GetConfig(Workflow.Parameters);
			cmbLookupType = AddChoice("&Look up:");
			EnumDescription<AddressLookupConfig.enLookupType>.PopulateEnumToCombo(cmbLookupType);
			EnumDescription<AddressLookupConfig.enLookupType>.SelectEnumValueOnCombo(cmbLookupType, config.LookupType, true);
			cmbAddress = AddStep("&Address step:", config.AddressStep);
			cmbLatitude = AddStep("La&titude step:", config.LatitudeStep);
			cmbLongitude = AddStep("L&ongitude step:", config.LongitudeStep);
			chkSystemSettings = AddCheck("Use the Google keys of the &system settings", config.UseSystemSettings);
			chkSystemSettings.CheckedChanged += new EventHandler(chkSystemSettings_CheckedChanged);
			cmbAPIKey = AddValue("Google &API key:", config.GoogleAPIKey);
			cmbSigningKey = AddValue("Google secret si&gning key:", config.GoogleSecretSigningKey);
			// The handler runs once by hand so that the key fields start disabled when the loaded
			// config already uses the system settings. Without this call they would stay enabled
			// until the box is first clicked.
			chkSystemSettings_CheckedChanged(null, null);
		}

		private void chkSystemSettings_CheckedChanged(object sender, EventArgs e)
		{
			cmbAPIKey.Enabled = cmbSigningKey.Enabled = !chkSystemSettings.Checked;
		}

		protected override void RealizeChanges()
		{
			// All three steps are required whatever lookup type is chosen. Throwing here leaves
			// config untouched, because no field has been assigned yet.
			if (cmbAddress.StepName == null || cmbLatitude.StepName == null || cmbLongitude.StepName == null)
				throw new Exception("Please choose the address, latitude and longitude steps.");
			config.LookupType = ((EnumDescription<AddressLookupConfig.enLookupType>)cmbLookupType.SelectedItem).Value;
			config.AddressStep = cmbAddress.StepName;
			config.LatitudeStep = cmbLatitude.StepName;
			config.LongitudeStep = cmbLongitude.StepName;
			config.UseSystemSettings = chkSystemSettings.Checked;
			// When the system settings are used, the stored keys are blanked rather than kept. If
			// the box is later unchecked, the key fields reopen empty.
			config.GoogleAPIKey = chkSystemSettings.Checked ? "" : cmbAPIKey.Value;
			config.GoogleSecretSigningKey = chkSystemSettings.Checked ? "" : cmbSigningKey.Value;
			// Only this assignment makes the edits last, since config is a separate object built
			// from the parameters bytes.
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
