/*
 * Edits a View Device Tracking Map line. Device markers and static markers each get a check box, a
 * grid-step list and a two-column list pairing the nine marker properties with columns of the
 * chosen grid. Each grid-step list refills its column choices when its selection changes.
 * Controls_Changed enables each marker section by its check box and enables the key fields when
 * the system keys are not used. OK needs at least one marker kind, turns each shown section into
 * validated marker settings and writes all fields back as the workflow's parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a View Device Tracking Map line: the device and static markers (each a grid
	/// step and the grid columns giving each marker property), the map's centre, size and
	/// refresh, what the user may edit, and the Google keys.
	/// </summary>
	public class frmGPSTrackingConfig : frmFunctionConfigure
	{
		/// <summary>
		/// This order is the row order of both marker lists and the index order GetMarkerSettings
		/// uses to read them back: 0 Key through 8 Image.
		/// </summary>
		private static readonly string[] properties = new string[] { "Key", "Latitude", "Longitude", "Visible", "Color", "Style", "Text", "Description", "Image" };
		private GPSTrackingConfig config;
		private CheckBox chkDevices, chkStatic;
		private CommonStepCombo cmbDeviceGrid, cmbStaticGrid;
		private DataGridView gridDevice, gridStatic;
		private NumericUpDown udGPSAge, udRefresh, udReloadRate, udWidth, udHeight;
		private CommonStepCombo cmbReloadStep, cmbLatitude, cmbLongitude;
		private CheckBox chkEditVisible, chkEditColor, chkEditStyle, chkSystemSettings;
		private CommonStepCombo cmbAPIKey, cmbSigningKey;

		public frmGPSTrackingConfig(LibraryWorkflow Workflow)
			: base(Workflow, "View Device Tracking Map")
		{
			config = GPSTrackingConfig.GetConfig(Workflow.Parameters);
			// A marker kind counts as shown when its stored settings are not null, matching
			// RealizeChanges, which stores null for a kind that is not shown.
			chkDevices = AddCheck("Show &device markers", config.DeviceMarkerSettings != null);
			cmbDeviceGrid = AddStep("Device marker grid:", config.DeviceMarkerSettings == null ? null : config.DeviceMarkerSettings.GridStep, ResultType.MultiValueGrid);
			gridDevice = AddMarkerList(cmbDeviceGrid, config.DeviceMarkerSettings);
			chkStatic = AddCheck("Show &static markers", config.StaticMarkerSettings != null);
			cmbStaticGrid = AddStep("Static marker grid:", config.StaticMarkerSettings == null ? null : config.StaticMarkerSettings.GridStep, ResultType.MultiValueGrid);
			gridStatic = AddMarkerList(cmbStaticGrid, config.StaticMarkerSettings);
			// AddNumber clamps the stored value into the range, so a stored age of 0 shows as 1
			// and a stored map width of 3000 shows as 2048.
			udGPSAge = AddNumber("Hide positions older than (minutes):", config.GPSAge, 1, 100000, 0);
			udRefresh = AddNumber("&Refresh every (seconds):", config.RefreshRate, 1, 100000, 0);
			cmbReloadStep = AddStep("Reload the static markers with the &function step:", config.ReloadStep, ResultType.Function);
			udReloadRate = AddNumber("Reload every (seconds):", config.ReloadRate, 1, 100000, 0);
			cmbLatitude = AddValue("Centre &latitude:", config.CenterLatitude);
			cmbLongitude = AddValue("Centre l&ongitude:", config.CenterLongitude);
			udWidth = AddNumber("Map &width:", config.MapSize.Width, 1, 2048, 0);
			udHeight = AddNumber("Map &height:", config.MapSize.Height, 1, 2048, 0);
			chkEditVisible = AddCheck("The user may change whether a marker is &visible", config.EditVisible);
			chkEditColor = AddCheck("The user may change a marker's &color", config.EditColor);
			chkEditStyle = AddCheck("The user may change a marker's st&yle", config.EditStyle);
			chkSystemSettings = AddCheck("Use the Google keys of the system settings", config.UseSystemSettings);
			chkSystemSettings.CheckedChanged += new EventHandler(Controls_Changed);
			cmbAPIKey = AddValue("Google &API key:", config.GoogleAPIKey);
			cmbSigningKey = AddValue("Google secret si&gning key:", config.GoogleSecretSigningKey);
			chkDevices.CheckedChanged += new EventHandler(Controls_Changed);
			chkStatic.CheckedChanged += new EventHandler(Controls_Changed);
			Controls_Changed(null, null);
		}

		/// <summary>
		/// The list pairing each marker property with a column of the marker grid.
		/// </summary>
		private DataGridView AddMarkerList(CommonStepCombo GridStep, GPSTrackingMarkerSettings Settings)
		{
			DataGridView grid = AddList("Marker property", "Grid column");
			// With no stored settings, the column array holds nine nulls, giving each property an
			// empty column cell.
			string[] columns = Settings == null ? new string[properties.Length] : new string[] { Settings.KeyColumn, Settings.LatColumn, Settings.LongColumn,
				Settings.VisibleColumn, Settings.ColorColumn, Settings.StyleColumn, Settings.TextColumn, Settings.DescriptionColumn, Settings.ImageColumn };
			// AddRows also adds the stored column names to the column's choices, skipping nulls,
			// so they display even before the grid step's columns are loaded.
			AddRows(grid, new List<string>(properties), new List<string>(columns));
			grid.Columns[0].ReadOnly = true;
			// A read-only property column and no new-row line keep exactly one row per property,
			// so a row's index is its property's index.
			grid.AllowUserToAddRows = false;
			// The list is kept in the step list's Tag so that the shared change handler can find
			// it.
			GridStep.Tag = grid;
			GridStep.SelectedIndexChanged += new EventHandler(GridStep_SelectedIndexChanged);
			GridStep_SelectedIndexChanged(GridStep, null);
			return grid;
		}

		private void GridStep_SelectedIndexChanged(object sender, EventArgs e)
		{
			CommonStepCombo gridStep = (CommonStepCombo)sender;
			List<string> columns = new List<string>();
			if (gridStep.StepName != null)
			{
				// The chosen step's grid definition supplies the choices; a step without one adds
				// none.
				GridDefinition grid = workflow.ParentTask.LibrarySteps[gridStep.StepName].Attributes.GridDefinition;
				for (int i = 0; grid != null && i < grid.Count; i++)
					columns.Add(grid[i].ColumnName);
			}
			// Keep is true, so names already offered stay in the list, including those from an
			// earlier grid choice.
			SetChoices((DataGridView)gridStep.Tag, 1, columns, true);
		}

		private void Controls_Changed(object sender, EventArgs e)
		{
			cmbDeviceGrid.Enabled = gridDevice.Enabled = chkDevices.Checked;
			cmbStaticGrid.Enabled = gridStatic.Enabled = chkStatic.Checked;
			cmbAPIKey.Enabled = cmbSigningKey.Enabled = !chkSystemSettings.Checked;
		}

		/// <summary>
		/// The marker settings of the list, checked against the app; null when the markers are not
		/// shown.
		/// </summary>
		private GPSTrackingMarkerSettings GetMarkerSettings(bool Show, CommonStepCombo GridStep, DataGridView Grid, bool ForDevices)
		{
			if (!Show)
				return null;
			// A shown marker kind needs its grid step; an empty column cell leaves that property's
			// column null.
			if (GridStep.StepName == null) throw new Exception("Please choose the grid step holding the markers.");
			string[] columns = new string[properties.Length];
			foreach (DataGridViewRow row in Grid.Rows)
				if (row.Cells[1].Value != null && row.Cells[1].Value.ToString().Length > 0)
					columns[row.Index] = row.Cells[1].Value.ToString();
			GPSTrackingMarkerSettings settings = new GPSTrackingMarkerSettings();
			settings.GridStep = GridStep.StepName;
			settings.KeyColumn = columns[0];
			settings.LatColumn = columns[1];
			settings.LongColumn = columns[2];
			settings.VisibleColumn = columns[3];
			settings.ColorColumn = columns[4];
			settings.StyleColumn = columns[5];
			settings.TextColumn = columns[6];
			settings.DescriptionColumn = columns[7];
			settings.ImageColumn = columns[8];
			// Validate receives the parent task and whether these are device markers; if it
			// throws, RealizeChanges stops and the parameters are not written.
			settings.Validate(workflow.ParentTask, ForDevices);
			return settings;
		}

		protected override void RealizeChanges()
		{
			if (!chkDevices.Checked && !chkStatic.Checked) throw new Exception("Please choose to show device markers, static markers or both.");
			// Device settings are built and validated before static ones, so a failure in the
			// device section is reported first.
			config.DeviceMarkerSettings = GetMarkerSettings(chkDevices.Checked, cmbDeviceGrid, gridDevice, true);
			config.StaticMarkerSettings = GetMarkerSettings(chkStatic.Checked, cmbStaticGrid, gridStatic, false);
			config.GPSAge = (int)udGPSAge.Value;
			config.RefreshRate = (int)udRefresh.Value;
			// The reload step is optional: StepNameOf stores an empty name when none is chosen.
			config.ReloadStep = StepNameOf(cmbReloadStep);
			config.ReloadRate = (int)udReloadRate.Value;
			config.CenterLatitude = cmbLatitude.Value;
			config.CenterLongitude = cmbLongitude.Value;
			config.MapSize = new Size((int)udWidth.Value, (int)udHeight.Value);
			config.EditVisible = chkEditVisible.Checked;
			config.EditColor = chkEditColor.Checked;
			config.EditStyle = chkEditStyle.Checked;
			config.UseSystemSettings = chkSystemSettings.Checked;
			// The keys are blanked when the system settings supply them.
			config.GoogleAPIKey = chkSystemSettings.Checked ? "" : cmbAPIKey.Value;
			config.GoogleSecretSigningKey = chkSystemSettings.Checked ? "" : cmbSigningKey.Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
