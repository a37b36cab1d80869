/*
 * Edits a Date/Time Operation line whose fields depend on the chosen operation. Create uses the
 * six date parts, Add and Difference use the interval fields, Extract uses a source step and a
 * part, and Convert uses a step and a direction. EnableControls enables only the chosen
 * operation's fields. OK requires a result step and checks and stores only the chosen operation's
 * fields, leaving the others as they were loaded, then writes the settings back as the workflow's
 * parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.Workflow.DateTimeOperationTypes;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Date/Time Operation line. Only the fields of the chosen option are enabled and
	/// saved; the date parts and the interval amount may be typed or taken from a step.
	/// </summary>
	public class frmDateTimeConfigure : frmFunctionConfigure
	{
		private DateTimeOperationConfig config;
		private ComboBox cmbOption;
		private CommonStepCombo cmbYear, cmbMonth, cmbDay, cmbHour, cmbMinute, cmbSecond;
		private CommonStepCombo cmbIntervalSource;
		private ComboBox cmbInterval;
		private CommonStepCombo cmbIntervalTarget;
		private CommonStepCombo cmbExtractStep;
		private ComboBox cmbExtractInterval;
		private CommonStepCombo cmbConvertStep;
		private CheckBox chkToLocal;
		private CommonStepCombo cmbTarget;

		public frmDateTimeConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Date/Time Operation")
		{
			config = DateTimeOperationConfig.GetConfig(Workflow.Parameters);
			cmbOption = AddChoice("&Operation:");
			EnumDescription<DateTimeOption>.PopulateEnumToCombo(cmbOption);
			EnumDescription<DateTimeOption>.SelectEnumValueOnCombo(cmbOption, config.Option, true);
			// The handler is attached after the stored operation is selected, so that selection
			// does not run EnableControls before the fields below are created; the constructor
			// calls it itself at the end.
			cmbOption.SelectedIndexChanged += new EventHandler(cmbOption_SelectedIndexChanged);
			cmbYear = AddValue("&Year:", config.NewYear);
			cmbMonth = AddValue("&Month:", config.NewMonth);
			cmbDay = AddValue("&Day:", config.NewDay);
			cmbHour = AddValue("&Hour:", config.NewHour);
			cmbMinute = AddValue("M&inute:", config.NewMinute);
			cmbSecond = AddValue("&Second:", config.NewSecond);
			cmbIntervalSource = AddValue("&Number of intervals / first date:", config.IntervalSource);
			cmbInterval = AddChoice("I&nterval:");
			EnumDescription<DateTimeInterval>.PopulateEnumToCombo(cmbInterval);
			EnumDescription<DateTimeInterval>.SelectEnumValueOnCombo(cmbInterval, config.Interval, true);
			// A stored target that Utility.IsStep accepts is passed through
			// Utility.ConvertStepName before being handed to the step list; any other stored value
			// is handed over unchanged.
			cmbIntervalTarget = AddStep("Date/time ste&p:", Utility.IsStep(config.IntervalTarget) ? Utility.ConvertStepName(config.IntervalTarget) : config.IntervalTarget);
			cmbExtractStep = AddStep("E&xtract from:", config.ExtractStep);
			cmbExtractInterval = AddChoice("Par&t to extract:");
			EnumDescription<DateTimeInterval>.PopulateEnumToCombo(cmbExtractInterval);
			EnumDescription<DateTimeInterval>.SelectEnumValueOnCombo(cmbExtractInterval, config.ExtractInterval, true);
			cmbConvertStep = AddStep("&Convert the date/time in:", config.ConvertStep);
			chkToLocal = AddCheck("Convert to &local time (otherwise to UTC/GMT)", config.ToLocal);
			cmbTarget = AddStep("Put the &result into:", config.TargetStep);
			EnableControls();
		}

		/// <summary>
		/// The operation selected now; every entry of the list is an EnumDescription of
		/// DateTimeOption.
		/// </summary>
		private DateTimeOption Option
		{
			get { return ((EnumDescription<DateTimeOption>)cmbOption.SelectedItem).Value; }
		}

		private void EnableControls()
		{
			foreach (Control c in new Control[] { cmbYear, cmbMonth, cmbDay, cmbHour, cmbMinute, cmbSecond })
				c.Enabled = Option == DateTimeOption.Create;
			// Add and Difference share the same three interval fields.
			cmbIntervalSource.Enabled = cmbInterval.Enabled = cmbIntervalTarget.Enabled = Option == DateTimeOption.Add || Option == DateTimeOption.Difference;
			cmbExtractStep.Enabled = cmbExtractInterval.Enabled = Option == DateTimeOption.Extract;
			cmbConvertStep.Enabled = chkToLocal.Enabled = Option == DateTimeOption.Convert;
		}

		private void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		protected override void RealizeChanges()
		{
			// The result step is required for every operation and is checked before any setting
			// changes.
			if (cmbTarget.StepName == null) throw new Exception("Please choose the step to put the result into.");
			config.Option = Option;
			config.TargetStep = cmbTarget.StepName;
			if (Option == DateTimeOption.Create)
			{
				config.NewYear = cmbYear.Value;
				config.NewMonth = cmbMonth.Value;
				config.NewDay = cmbDay.Value;
				config.NewHour = cmbHour.Value;
				config.NewMinute = cmbMinute.Value;
				config.NewSecond = cmbSecond.Value;
			}
			else if (Option == DateTimeOption.Add || Option == DateTimeOption.Difference)
			{
				// The amount or first date must not be blank after trimming, but it is stored
				// untrimmed, as entered.
				if (cmbIntervalSource.Value.Trim().Length == 0) throw new Exception("Please enter the number of intervals or the first date.");
				if (cmbIntervalTarget.StepName == null) throw new Exception("Please choose the date/time step.");
				config.IntervalSource = cmbIntervalSource.Value;
				// This interval applies only here; the Extract part has its own list and setting.
				config.Interval = ((EnumDescription<DateTimeInterval>)cmbInterval.SelectedItem).Value;
				config.IntervalTarget = cmbIntervalTarget.StepName;
			}
			else if (Option == DateTimeOption.Extract)
			{
				if (cmbExtractStep.StepName == null) throw new Exception("Please choose the step to extract from.");
				config.ExtractStep = cmbExtractStep.StepName;
				config.ExtractInterval = ((EnumDescription<DateTimeInterval>)cmbExtractInterval.SelectedItem).Value;
			}
			else if (Option == DateTimeOption.Convert)
			{
				if (cmbConvertStep.StepName == null) throw new Exception("Please choose the step to convert.");
				config.ConvertStep = cmbConvertStep.StepName;
				config.ToLocal = chkToLocal.Checked;
			}
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
