/*
 * Edits the "set step value" settings stored in a LibraryWorkflow's Parameters bytes. The
 * constructor reads those bytes into a SetStepValueConfig, fills the lookup combos and binds the
 * step lists. On Load, RefreshScreen pushes the config into the controls, and EnableControls keeps
 * enabled states and the parsing sub-panel in line with the current choices. On OK, RealizeChanges
 * reads the controls back into the same config object and throws an Exception carrying a
 * user-facing message when input is invalid. Only after it succeeds are the config's bytes written
 * back to workflow.Parameters, so the workflow and config fields are the state all of these
 * methods share.
 */
#region Using

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;
using TelleRa.Workflow;

#endregion

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Dialog that configures which value a step receives.
	/// </summary>
	public class frmSetStepValue : System.Windows.Forms.Form
	{
		#region Control Declarations

		private TelleRa.Help.MFHelpButton btnMFHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        private System.Windows.Forms.Label label1;
        private CommonStepCombo cmbTargetStep;
        /// <summary>
        /// These three radio buttons share one parent table, so checking one unchecks the others;
        /// together they choose where the value comes from: another step, typed text or a
        /// system-generated value.
        /// </summary>
        private System.Windows.Forms.RadioButton chkPredefinedValue;
        private System.Windows.Forms.RadioButton chkUserValue;
        private System.Windows.Forms.RadioButton chkStepValue;
        /// <summary>
        /// A plain check box, separate from the radio group, and only enabled while the step-value
        /// radio is checked; its state alone does not turn parsing on, because EnableControls and
        /// RealizeChanges also test chkStepValue.
        /// </summary>
        private System.Windows.Forms.CheckBox chkParse;
        private System.Windows.Forms.ComboBox cmbPredefinedValue;
        private CommonSQLConfigure ccTextValue;
        private CommonStepCombo cmbSourceStep;
        private System.Windows.Forms.ComboBox cmbParseOption;
        private System.Windows.Forms.Label lblCopyParse;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtStartParse;
        private System.Windows.Forms.TextBox txtParseLength;
        private System.Windows.Forms.Label lblStartWithParse;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtElementNumber;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbDelimiter;

        private System.Windows.Forms.ComboBox cmbEndDelimiter;
        private System.Windows.Forms.ComboBox cmbStartDelimiter;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox chkAllowIndirect;
        /// <summary>
        /// The header and pnlParsingOptions below are always shown or hidden together by
        /// EnableControls.
        /// </summary>
        SectionHeader parseHeader;
        private System.Windows.Forms.Panel pnlParsingOptions;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// The four sub-panels below sit inside pnlParsingOptions, one per group of parse options;
        /// EnableControls makes at most one of them visible and docks it to the top.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel pnlFind;
        private System.Windows.Forms.TableLayoutPanel pnlReplace;
        private System.Windows.Forms.TableLayoutPanel pnlDelimited;
        private System.Windows.Forms.TableLayoutPanel pnlParseText;
        private System.Windows.Forms.ComboBox cmbReplaceWith;
        private System.Windows.Forms.ComboBox cmbReplace;

        #endregion

        #region Member Variables

        /// <summary>
        /// Supplies the stored Parameters, the TaskDesigner used to bind step lists and look up
        /// steps, and ParentTask for step-reference checks; its Parameters receive the saved bytes
        /// only on a successful OK.
        /// </summary>
        TelleRa.DotNet.Authoring.LibraryWorkflow workflow;
        /// <summary>
        /// Working copy of the settings. RealizeChanges writes fields into it one by one, so if it
        /// throws partway the earlier fields stay changed in memory, but nothing reaches
        /// workflow.Parameters until btnOK_Click succeeds.
        /// </summary>
        SetStepValueConfig config;

		/// <summary>
		/// Designer container; Dispose releases it when the form is disposed.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Loads the config from the workflow, fills all lookup combos and binds the step lists;
		/// screen values themselves are applied later, in the Load handler.
		/// </summary>
		public frmSetStepValue(LibraryWorkflow Workflow)
		{
			// Must run first, since every control field used below is created here.
			InitializeComponent();

			// save Workflow
			workflow = Workflow;

			// extract our configuration data
			config = SetStepValueConfig.GetConfig(Workflow.Parameters);

			//Set the combo boxes
			EnumDescription<TelleRa.Workflow.SetStepValueTypes.ParseOption>.PopulateEnumToCombo(cmbParseOption, new TelleRa.Workflow.SetStepValueTypes.ParseOption[] { TelleRa.Workflow.SetStepValueTypes.ParseOption.Normal });

			//Add the system values to the combo.
			TelleRa.Workflow.SetStepValueTypes.PredefinedValue[] items = new TelleRa.Workflow.SetStepValueTypes.PredefinedValue[]
				{
					TelleRa.Workflow.SetStepValueTypes.PredefinedValue.Date,
					TelleRa.Workflow.SetStepValueTypes.PredefinedValue.Time,
					TelleRa.Workflow.SetStepValueTypes.PredefinedValue.DateNumber,
					TelleRa.Workflow.SetStepValueTypes.PredefinedValue.DayOfTheWeek

					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.DeviceID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.DeviceName
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.DevicePlatform
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.LoginName
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.UserID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.UserName

					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.AppInstanceID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.ParentAppInstanceID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.RunningAppList
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.AppVersionNumber
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.ProjectID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.AppID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.AppLibraryID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.NewGUID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.NewGUIDLong
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.LCID
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.IPAddress
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.Appform
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.Page
					,TelleRa.Workflow.SetStepValueTypes.PredefinedValue.ThinClientSessionID
				};

			// Display titles paired with the items array purely by position, so both arrays must
			// keep the same order and length (24 entries each); for example index 0 pairs "Current
			// Date and Time" with PredefinedValue.Date.
			string[] itemTitles = new string[]
				{
					"Current Date and Time",
					"Current Time",
					"Current Date",
					"Current Day of the Week",

					"Device ID",
					"Device Name",
					"System Information",
					"Login Name",
					"User ID",
					"User Name",

					"App Instance ID (Session ID)",
					"Parent App Instance ID (Parent Session ID)",
					"Running App List (Session IDs)",
					"Internal App Version Number",
					"Internal Project Database ID",
					"Internal App Database ID",
					"Internal App Library ID",
					"New GUID (Globally Unique Identifier)",
					"New GUID (Long Form)",
					"Locale ID (LCID)",
					"Current IP Address",
					"Current Page Number",
					"Current Page Name",
					"Thin Client Session ID"
				};

			// Cleared first so the combo holds exactly these entries; the loop indexes itemTitles
			// by items.Length, so a shorter titles array would throw IndexOutOfRangeException.
			cmbPredefinedValue.Items.Clear();
			for (int i = 0; i < items.Length; i++)
			{
				// Each ListEntry carries a display title and the enum value; RefreshScreen later
				// selects an entry by matching that value against config.PredefinedValue.
				cmbPredefinedValue.Items.Add(new ListEntry<TelleRa.Workflow.SetStepValueTypes.PredefinedValue>(itemTitles[i], items[i]));
			}

			
			// Display labels for the delimiter choices; delimiterValues holds the actual text at
			// the same index, e.g. "(tab)" maps to "\t" and "(CRLF)" to "\r\n".
			string[] delimiters = new string[] { ";", ",", ":", "(space)", "(CRLF)", "(tab)", "(CR)", "(LF)", "(FF)" };
			string[] delimiterValues = new string[] { ";", ",", ":", " ", "\r\n", "\t", "\r", "\n", "\f" };
			for (int i = 0; i < delimiters.Length; i++)
			{
				// Every combo gets its own new ListEntry objects for the same nine label/value
				// pairs; the values, not the labels, are what RealizeChanges stores.
				cmbDelimiter.Items.Add(new ListEntry<string>(delimiters[i], delimiterValues[i]));
				cmbStartDelimiter.Items.Add(new ListEntry<string>(delimiters[i], delimiterValues[i]));
				cmbEndDelimiter.Items.Add(new ListEntry<string>(delimiters[i], delimiterValues[i]));

				cmbReplace.Items.Add(new ListEntry<string>(delimiters[i], delimiterValues[i]));
				cmbReplaceWith.Items.Add(new ListEntry<string>(delimiters[i], delimiterValues[i]));
			}

			// Both step lists leave out steps with Action, File or Label (static text) results. They are bound
			// before Load so RefreshScreen can select saved names.
			cmbTargetStep.Bind(workflow.TaskDesigner, null, new TelleRa.AppRuntime.ResultType[] { ResultType.Action, ResultType.File, ResultType.Label }); ;
			cmbSourceStep.Bind(workflow.TaskDesigner, null, new TelleRa.AppRuntime.ResultType[] { ResultType.Action, ResultType.File, ResultType.Label }); ;

			// Bound with empty text here; the saved user text is applied by RefreshScreen only
			// when the option is User.
			ccTextValue.Bind("", null, workflow.TaskDesigner);
        }

		/// <summary>
		/// Load is wired in InitializeComponent; it runs once the constructor has bound the step
		/// combos, so saved step names can be matched.
		/// </summary>
		private void frmSetStepValue_Load(object sender, System.EventArgs e)
		{
            RefreshScreen();
		}

        /// <summary>
        /// Copies the config onto the controls. The target step is set first so the Delimited
        /// branch of EnableControls can look up its input type. Then one source radio is checked by
        /// config.Option, with any option other than Step, User or PredefinedValue falling back to
        /// the step radio. The indirection box is set next, and EnableControls runs last to settle
        /// enabled states and panels.
        /// </summary>
        private void RefreshScreen()
        {
            cmbTargetStep.StepName = config.TargetStep;

            // radio button for what we're doing -- or user?
            if (config.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.Step)
            {
                // Setting Checked raises CheckedChanged, which is wired to EnableControls, so the
                // screen is already being updated during this refresh.
                chkStepValue.Checked = true;
                // Only the Step option loads SourceValue as a step name; for User the same field
                // holds the typed text instead.
                cmbSourceStep.StepName = config.SourceValue;

                // is there a parse option to go along with it?
                if (config.ParseOption == TelleRa.Workflow.SetStepValueTypes.ParseOption.Normal)
                {
                    // no parse, just copy the text
                    chkParse.Checked = false;
                }
                else
                {
                    // we're parsing, select the type
                    chkParse.Checked = true;
                    // Only non-Normal options are selected here; with Normal the parse box stays
                    // unchecked and the combo's selection is left as it is.
                    EnumDescription<TelleRa.Workflow.SetStepValueTypes.ParseOption>.SelectEnumValueOnCombo(cmbParseOption, config.ParseOption, true);
                }
            }
            else if (config.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.User)
            {
                chkUserValue.Checked = true;
                // SourceValue is shown as the text for the User option, e.g. the empty string
                // saved when the step radio had no source step.
                ccTextValue.SQL = config.SourceValue;
            }
            else if (config.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.PredefinedValue)
            {
                chkPredefinedValue.Checked = true;
                // Selects the entry whose value equals the saved enum, using the ListEntry pairs
                // built in the constructor.
                ListEntry<TelleRa.Workflow.SetStepValueTypes.PredefinedValue>.SelectItemInCombo(cmbPredefinedValue, config.PredefinedValue, true);
            }
            else
            {
                chkStepValue.Checked = true;
            }

            // last, the indirection is independent
            chkAllowIndirect.Checked = config.AllowIndirection;

            // enable/disable some things we're not using
            EnableControls();

        }

        /// <summary>
        /// Called from the shared change handler and from target-step changes as well as from
        /// RefreshScreen. It enables each source's input only while its radio is checked. It then
        /// either hides the parsing area or shows the one sub-panel that matches the chosen parse
        /// option. The sub-panel fields are refilled from config each time, not from what was
        /// typed, so rerunning this method overwrites unsaved edits in them.
        /// </summary>
        private void EnableControls()
        {
            // radio buttons too
            ccTextValue.Enabled = chkUserValue.Checked;
            cmbPredefinedValue.Enabled = chkPredefinedValue.Checked;
            cmbSourceStep.Enabled = chkStepValue.Checked;

            // other stuff
            chkParse.Enabled = chkStepValue.Checked;
            // Depends only on chkParse, so the combo can stay enabled while chkParse is itself
            // disabled; the condition below therefore also requires chkStepValue.
            cmbParseOption.Enabled = chkParse.Checked;

            if (chkStepValue.Checked && chkParse.Checked)
            {

                // With no selection, SelectedItem is null and the cast below would give null;
                // picking index 0 avoids that. Setting SelectedIndex raises SelectedIndexChanged,
                // which re-enters this method before the outer call continues.
                if(cmbParseOption.SelectedIndex == -1)
                {
                    cmbParseOption.SelectedIndex = 0;
                }
                // The cast expects cmbParseOption to hold EnumDescription<ParseOption> items, as
                // filled in the constructor.
                TelleRa.Workflow.SetStepValueTypes.ParseOption selectedOption = ((EnumDescription<TelleRa.Workflow.SetStepValueTypes.ParseOption>)cmbParseOption.SelectedItem).Value;
                switch (selectedOption)
                {
                    // These options need no extra input, so the header and the parsing panel are
                    // hidden.
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Normal:
                        // all hidden
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Add:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.AddZeros:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.AddBlanks:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Sum:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.SumZeros:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.SumBlanks:
                        // all hidden
                        this.parseHeader.Visible = false;
                        this.pnlParsingOptions.Visible = false;
                        break;

                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Characters:  // same as Length, runs through the next case
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Length:
                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Middle:
                        // set the values
                        txtStartParse.Text = config.ParseStart;
                        txtParseLength.Text = config.ParseLength;

                        // Only Middle needs a start position; Characters and Length hide the start
                        // label and box, so "Copy..." is capitalised because it then begins the
                        // visible sentence.
                        if (selectedOption == TelleRa.Workflow.SetStepValueTypes.ParseOption.Middle)
                        {
                            lblStartWithParse.Visible = true;
                            lblCopyParse.Text = "copy...";
                            txtStartParse.Visible = true;
                        }
                        else
                        {
                            lblStartWithParse.Visible = false;
                            lblCopyParse.Text = "Copy...";
                            txtStartParse.Visible = false;
                        }

                        // make only one control visible
                        this.pnlParseText.Visible = true;
                        // Docking to the top places the one visible sub-panel at the top of
                        // pnlParsingOptions, whatever Location the designer gave it.
                        this.pnlParseText.Dock = DockStyle.Top;
                        this.pnlDelimited.Visible = false;
                        this.pnlFind.Visible = false;
                        this.pnlReplace.Visible = false;

                        // make everything else visible
                        this.parseHeader.Visible = true;
                        // The parsing row uses an auto-size RowStyle, so matching the container's
                        // height to the visible sub-panel keeps the row from leaving a gap or
                        // clipping it.
                        this.pnlParsingOptions.Height = this.pnlParseText.Height;
                        this.pnlParsingOptions.Visible = true;
                        break;

                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Replace:
                        // Clearing the selection first stops a previous choice from remaining when
                        // the saved value has no entry. If no entry's value matches, the raw text
                        // goes into the editable combo: a saved "\t" selects "(tab)", while "abc"
                        // appears as typed text.
                        cmbReplace.SelectedIndex = -1;
                        ListEntry<string>.SelectItemInCombo(cmbReplace, config.Replace, false);
                        if (cmbReplace.SelectedIndex == -1)
                        {
                            cmbReplace.Text = config.Replace;
                        }

                        cmbReplaceWith.SelectedIndex = -1;
                        ListEntry<string>.SelectItemInCombo(cmbReplaceWith, config.ReplaceWith, false);
                        if (cmbReplaceWith.SelectedIndex == -1)
                        {
                            cmbReplaceWith.Text = config.ReplaceWith;
                        }


                        // make only one control visible
                        this.pnlReplace.Visible = true;
                        this.pnlReplace.Dock = DockStyle.Top;
                        this.pnlDelimited.Visible = false;
                        this.pnlFind.Visible = false;
                        this.pnlParseText.Visible = false;

                        // make everything else visible
                        this.parseHeader.Visible = true;
                        this.pnlParsingOptions.Height = this.pnlReplace.Height;
                        this.pnlParsingOptions.Visible = true;
                        break;

                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Delimited:
                        // set the values
                        this.cmbDelimiter.SelectedIndex = -1;
                        ListEntry<string>.SelectItemInCombo(cmbDelimiter, config.ParseDelimiter, false);
                        if (cmbDelimiter.SelectedIndex == -1)
                        {
                            cmbDelimiter.Text = config.ParseDelimiter;
                        }

                        // The target step is looked up by name in the task's LibrarySteps. For an
                        // Integer-input target the element box shows "(All)" and is disabled, and
                        // RealizeChanges then stores "1" instead of reading the box.
                        if (cmbTargetStep.StepName != null && workflow.TaskDesigner.Task.LibrarySteps[cmbTargetStep.StepName].InputType == ResultType.Integer) //make sure the expected input is text
                        {
                            txtElementNumber.Text = "(All)";
                            txtElementNumber.Enabled = false;
                        }
                        else
                        {
                            // Otherwise the saved element number or step reference is shown and
                            // can be edited.
                            txtElementNumber.Text = config.ParseElement;
                            txtElementNumber.Enabled = true;
                        }

                        // make only one control visible
                        this.pnlDelimited.Visible = true;
                        this.pnlDelimited.Dock = DockStyle.Top;
                        this.pnlReplace.Visible = false;
                        this.pnlParseText.Visible = false;
                        this.pnlFind.Visible = false;

                        // make everything else visible
                        this.parseHeader.Visible = true;
                        this.pnlParsingOptions.Height = this.pnlDelimited.Height;
                        this.pnlParsingOptions.Visible = true;
                        break;

                    case TelleRa.Workflow.SetStepValueTypes.ParseOption.Found:
                        // set the values
                        this.cmbStartDelimiter.SelectedIndex = -1;
                        // Start and end delimiters are restored the same way as the Replace pair:
                        // matched entry first, raw text otherwise.
                        ListEntry<string>.SelectItemInCombo(cmbStartDelimiter, config.StartDelimiter, false);
                        if (cmbStartDelimiter.SelectedIndex == -1)
                        {
                            cmbStartDelimiter.Text = config.StartDelimiter;
                        }

                        this.cmbEndDelimiter.SelectedIndex = -1;
                        ListEntry<string>.SelectItemInCombo(cmbEndDelimiter, config.EndDelimiter, false);
                        if (cmbEndDelimiter.SelectedIndex == -1)
                        {
                            cmbEndDelimiter.Text = config.EndDelimiter;
                        }


                        // make only one control visible
                        this.pnlFind.Visible = true;
                        this.pnlFind.Dock = DockStyle.Top;
                        this.pnlReplace.Visible = false;
                        this.pnlDelimited.Visible = false;
                        this.pnlParseText.Visible = false;

                        // make everything else visible
                        this.parseHeader.Visible = true;
                        this.pnlParsingOptions.Height = this.pnlFind.Height;
                        this.pnlParsingOptions.Visible = true;
                        break;
                }
            }
            else
            {
                // hide parsing settings because the check box isn't checked
                this.parseHeader.Visible = false;
                this.pnlParsingOptions.Visible = false;
            }
        }

        /// <summary>
        /// Reads the controls back into config and checks them. Any invalid input throws an
        /// Exception whose message is meant for the user; btnOK_Click shows it and keeps the dialog
        /// open. Parse settings are written only for the parse option chosen, so settings stored
        /// for other options are left as they were.
        /// </summary>
        private void RealizeChanges()
        {
            //Validate that we have a target step
            if (cmbTargetStep.StepName == null)
            {
            // Thrown before config is touched, so a missing target step leaves config unchanged.
            throw new Exception("Choose the step in which to put the value.");
            }
        config.TargetStep = cmbTargetStep.StepName;

            // set the allow for indirection option
            config.AllowIndirection = chkAllowIndirect.Checked;

            // from where are we getting the value?
            if (chkStepValue.Checked && cmbSourceStep.StepName == null)
            {
                //No step value is specified.  Clear the source value
                config.Option = SetStepValueTypes.ValueOption.User;
                config.SourceValue = "";
		    }
		    else if (chkUserValue.Checked)
            {
                // a user-entered text string
                config.Option = SetStepValueTypes.ValueOption.User;
                config.SourceValue = ccTextValue.SQL;
            }
            else if (chkPredefinedValue.Checked)
            {
                // predefined value chosen
                config.Option = SetStepValueTypes.ValueOption.PredefinedValue;
                config.PredefinedValue = ((ListEntry<TelleRa.Workflow.SetStepValueTypes.PredefinedValue>)cmbPredefinedValue.SelectedItem).Value;
            }
            else if (chkStepValue.Checked)
            {
                // another step value
                config.Option = SetStepValueTypes.ValueOption.Step;
                // Step source: SourceValue now holds the step name chosen in cmbSourceStep.
                config.SourceValue = cmbSourceStep.StepName;

                // we may be parsing the text
                if (chkParse.Checked == false)
                {
                    // no parsing
                    config.ParseOption = SetStepValueTypes.ParseOption.Normal;
                }
                else
                {
                    // Same EnumDescription cast as in EnableControls; the option is stored before
                    // its own settings are checked.
                    config.ParseOption = ((EnumDescription<TelleRa.Workflow.SetStepValueTypes.ParseOption>)cmbParseOption.SelectedItem).Value;

                    switch (config.ParseOption)
                    {
                        // These options carry no further settings, so only ParseOption changes
                        // here.
                        case SetStepValueTypes.ParseOption.Normal:
                        case SetStepValueTypes.ParseOption.Add:
                        case SetStepValueTypes.ParseOption.AddZeros:
                        case SetStepValueTypes.ParseOption.AddBlanks:
                        case SetStepValueTypes.ParseOption.Sum:
                        case SetStepValueTypes.ParseOption.SumZeros:
                        case SetStepValueTypes.ParseOption.SumBlanks:
                        case SetStepValueTypes.ParseOption.Subtract:
                        case SetStepValueTypes.ParseOption.SubtractZeros:
                        case SetStepValueTypes.ParseOption.SubtractBlanks:
                        case SetStepValueTypes.ParseOption.Multiply:
                        case SetStepValueTypes.ParseOption.MultiplyZeros:
                        case SetStepValueTypes.ParseOption.MultiplyBlanks:
                        case SetStepValueTypes.ParseOption.Divide:
                        case SetStepValueTypes.ParseOption.DivideZeros:
                        case SetStepValueTypes.ParseOption.DivideBlanks:
                            // no further settings to read
                            break;

                        // Length and Characters store a fixed start of "0" and take only the
                        // length. A length that is not a step reference must convert to Int32: "
                        // 007" is saved as "7", while "", "abc" or a value beyond Int32 range all
                        // end in the same message.
                        case SetStepValueTypes.ParseOption.Length:
                        case SetStepValueTypes.ParseOption.Characters:  //same as Length
                        	// get the values from the screen
                            config.ParseStart = "0";   // hard-coded for these options
                            config.ParseLength = txtParseLength.Text;

                            // they may have entered a step reference
                            if (TelleRa.DotNet.Utility.IsStep(config.ParseLength) == false)
                            {
                                // a raw number was entered, so it had better be a number
                                try
                                {
                                    // Round-tripping through Convert.ToInt32 both validates and
                                    // normalises the text, e.g. "+12" becomes "12".
                                    config.ParseLength = Convert.ToInt32(config.ParseLength).ToString();
                                }
                                catch
                                {
                                    throw new Exception("The length of characters must be a valid number or step reference.");
                                }
                            }
                            else
                            {
                                // verify that they entered an actual step
                                AuthoringUtility.ConfirmStepReference(config.ParseLength, workflow.ParentTask, false);
                            }
                            break;

                        // Middle validates the start first and the length second, each as either a
                        // step reference or an Int32, so when both are invalid the start message
                        // is the one shown.
                        case SetStepValueTypes.ParseOption.Middle:
                            // get the values from the screen
                            config.ParseStart = txtStartParse.Text;
                            config.ParseLength = txtParseLength.Text;

                            // they may have entered a step reference
                            if (TelleRa.DotNet.Utility.IsStep(config.ParseStart) == false)
                            {
                                // a raw number was entered, so it had better be a number
                                try
                                {
                                    config.ParseStart = Convert.ToInt32(config.ParseStart).ToString();
                                }
                                catch
                                {
                                    throw new Exception("The character to start with must be a valid number or step reference.");
                                }
                            }
                            else
                            {
                                // verify that they entered an actual step
                                AuthoringUtility.ConfirmStepReference(config.ParseStart, workflow.ParentTask, false);
                            }
                            // and the other field
                            if (TelleRa.DotNet.Utility.IsStep(config.ParseLength) == false)
                            {
                                // a raw number was entered, so it had better be a number
                                try
                                {
                                    config.ParseLength = Convert.ToInt32(config.ParseLength).ToString();
                                }
                                catch
                                {
                                    throw new Exception("The length of characters must be a valid number or step reference.");
                                }
                            }
                            else
                            {
                                // verify that they entered an actual step
                                AuthoringUtility.ConfirmStepReference(config.ParseLength, workflow.ParentTask, false);
                            }
                            break;

                        case SetStepValueTypes.ParseOption.Replace:

                            // A picked list entry supplies its stored value, e.g. "(space)" gives
                            // " "; otherwise the typed text is used as is.
                            string oldText = cmbReplace.SelectedItem is ListEntry<string> ? ((ListEntry<string>)cmbReplace.SelectedItem).Value : cmbReplace.Text;
                            string newText = cmbReplaceWith.SelectedItem is ListEntry<string> ? ((ListEntry<string>)cmbReplaceWith.SelectedItem).Value : cmbReplaceWith.Text;
                            
                            // Null values become "" so the blank check and the step-reference
                            // checks always get a string.
                            if (oldText == null)
                            {
                                oldText = "";
                            }

                            if (newText == null)
                            {
                                newText = "";
                            }

                            // get the values from the screen
                            config.Replace = oldText;
                            config.ReplaceWith = newText;

                            // make sure typed in string isn't valid step
                            if (String.IsNullOrEmpty(config.Replace))
                            {
                                throw new Exception("The text to replace cannot be blank.");
                            }

                            // check for step names in strings
                            AuthoringUtility.ConfirmStepReferences(config.Replace, workflow.ParentTask, true);
                            AuthoringUtility.ConfirmStepReferences(config.ReplaceWith, workflow.ParentTask, true);
                            break;

                        // The delimiter is taken from the picked entry's value or the typed text.
                        // The element comes from the text box, or is "1" when the box is disabled
                        // for an Integer target, so the "(All)" shown there is never stored.
                        case SetStepValueTypes.ParseOption.Delimited:
                            // get the values from the screen
                            if (cmbDelimiter.SelectedItem is ListEntry<string>)
                            {
                                config.ParseDelimiter = ((ListEntry<string>)cmbDelimiter.SelectedItem).Value;
                            }
                            else
                            {
                                config.ParseDelimiter = cmbDelimiter.Text;
                            }
                            if (txtElementNumber.Enabled)
                            {
                                config.ParseElement = txtElementNumber.Text;
                            }
                            else
                            {
                                config.ParseElement = "1";
                            }

                            // An empty delimiter is rejected after it has been stored; a picked
                            // entry such as "(space)" passes, since its value " " has length 1.
                            if (config.ParseDelimiter.Length == 0)
                            {
                                throw new Exception("The delimiter must be specified.");
                            }

                            // they may have entered a step reference
                            if (TelleRa.DotNet.Utility.IsStep(config.ParseElement) == false)
                            {
                                // a raw number was entered, so it had better be a number
                                try
                                {
                                    config.ParseElement = Convert.ToInt32(config.ParseElement).ToString();
                                }
                                catch
                                {
                                    throw new Exception("The element number to extract must a valid number or step reference.");
                                }
                            }
                            else
                            {
                                // verify that they entered an actual step
                                AuthoringUtility.ConfirmStepReference(config.ParseElement, workflow.ParentTask, false);
                            }
                            break;

                        // Found accepts either delimiter alone, e.g. start ":" with an empty end,
                        // but rejects both being empty.
                        case SetStepValueTypes.ParseOption.Found:
                            // get the values from the screen
                            string startDelimiter = cmbStartDelimiter.SelectedItem is ListEntry<string> ? ((ListEntry<string>)cmbStartDelimiter.SelectedItem).Value : cmbStartDelimiter.Text;
                            string endDelimiter = cmbEndDelimiter.SelectedItem is ListEntry<string> ? ((ListEntry<string>)cmbEndDelimiter.SelectedItem).Value : cmbEndDelimiter.Text;
                            
                            if (startDelimiter == null)
                            {
                                startDelimiter = "";
                            }

                            if (endDelimiter == null)
                            {
                                endDelimiter = "";
                            }

                            if (startDelimiter.Length == 0 && endDelimiter.Length == 0)
                            {
                                throw new Exception("Please specify one or both of the delimiters from which to extract the text.");
                            }

                            // Unlike Replace, these are stored only after the empty check passes.
                            config.StartDelimiter = startDelimiter;
                            config.EndDelimiter = endDelimiter;

                            // check for step names in strings
                            AuthoringUtility.ConfirmStepReferences(config.StartDelimiter, workflow.ParentTask, true);
                            AuthoringUtility.ConfirmStepReferences(config.EndDelimiter, workflow.ParentTask, true);
                            break;
                    }
                }
            }
        }

		#endregion // Constructors and Destructors

        #region EventHandlers

        /// <summary>
        /// Shared handler wired to the three source radios, chkParse and cmbParseOption's
        /// SelectedIndexChanged, so any of them re-runs EnableControls.
        /// </summary>
        private void chkStepValue_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableControls();
        }

        /// <summary>
        /// The only path that saves: validate into config, then serialise config back into the
        /// workflow.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // prepare to close the screen, but don't if there's errors
            try
            {
                RealizeChanges();
            }
            catch (Exception ex)
            {
                // The exception message is shown and the method returns, so the dialog stays open
                // and workflow.Parameters is untouched.
                Err.ShowError(this, ex.Message, MessageBoxIcon.Exclamation);
                return;
            }

            // Replaces the workflow's parameter bytes with the edited config; the caller sees
            // DialogResult.OK.
            workflow.Parameters = config.SaveToBytes();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Also the form's CancelButton; nothing is written to the workflow, so any in-memory
        /// changes to config from a failed OK are dropped with the form.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Changing the target step re-runs EnableControls so the Delimited panel rechecks whether
        /// the new target takes Integer input.
        /// </summary>
        private void cmbTargetStep_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        #endregion

        #region Dispose and InitializeComponent

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base Dispose runs whether or not a container exists; components is released only
            // when disposing managed resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbParseOption = new System.Windows.Forms.ComboBox();
            this.cmbPredefinedValue = new System.Windows.Forms.ComboBox();
            this.chkParse = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkPredefinedValue = new System.Windows.Forms.RadioButton();
            this.chkUserValue = new System.Windows.Forms.RadioButton();
            this.chkStepValue = new System.Windows.Forms.RadioButton();
            this.chkAllowIndirect = new System.Windows.Forms.CheckBox();
            this.pnlParsingOptions = new System.Windows.Forms.Panel();
            this.pnlParseText = new System.Windows.Forms.TableLayoutPanel();
            this.lblCopyParse = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtStartParse = new System.Windows.Forms.TextBox();
            this.txtParseLength = new System.Windows.Forms.TextBox();
            this.lblStartWithParse = new System.Windows.Forms.Label();
            this.pnlFind = new System.Windows.Forms.TableLayoutPanel();
            this.cmbEndDelimiter = new System.Windows.Forms.ComboBox();
            this.cmbStartDelimiter = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.pnlReplace = new System.Windows.Forms.TableLayoutPanel();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.pnlDelimited = new System.Windows.Forms.TableLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.txtElementNumber = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbDelimiter = new System.Windows.Forms.ComboBox();
            this.ccTextValue = new TelleRa.DotNet.Controls.CommonSQLConfigure();
            this.cmbSourceStep = new TelleRa.DotNet.Controls.CommonStepCombo();
            this.cmbTargetStep = new TelleRa.DotNet.Controls.CommonStepCombo();
            this.parseHeader = new TelleRa.DotNet.Controls.SectionHeader();
            this.btnMFHelp = new TelleRa.Help.MFHelpButton();
            this.cmbReplaceWith = new System.Windows.Forms.ComboBox();
            this.cmbReplace = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.pnlParsingOptions.SuspendLayout();
            this.pnlParseText.SuspendLayout();
            this.pnlFind.SuspendLayout();
            this.pnlReplace.SuspendLayout();
            this.pnlDelimited.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btnMFHelp, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(522, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(83, 367);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.Location = new System.Drawing.Point(7, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(7, 28);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.cmbParseOption, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.cmbPredefinedValue, 1, 6);
            this.tableLayoutPanel2.Controls.Add(this.ccTextValue, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.cmbSourceStep, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.chkParse, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cmbTargetStep, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.chkPredefinedValue, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.chkUserValue, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.chkStepValue, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.chkAllowIndirect, 0, 7);
            this.tableLayoutPanel2.Controls.Add(this.parseHeader, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.pnlParsingOptions, 0, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 8;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(515, 367);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // cmbParseOption
            // 
            this.cmbParseOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbParseOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParseOption.FormattingEnabled = true;
            this.cmbParseOption.Location = new System.Drawing.Point(190, 63);
            this.cmbParseOption.Name = "cmbParseOption";
            this.cmbParseOption.Size = new System.Drawing.Size(322, 23);
            this.cmbParseOption.TabIndex = 5;
            this.cmbParseOption.SelectedIndexChanged += new System.EventHandler(this.chkStepValue_CheckedChanged);
            // 
            // cmbPredefinedValue
            // 
            this.cmbPredefinedValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbPredefinedValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPredefinedValue.FormattingEnabled = true;
            this.cmbPredefinedValue.Location = new System.Drawing.Point(190, 309);
            this.cmbPredefinedValue.Name = "cmbPredefinedValue";
            this.cmbPredefinedValue.Size = new System.Drawing.Size(322, 23);
            this.cmbPredefinedValue.TabIndex = 10;
            // 
            // chkParse
            // 
            this.chkParse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkParse.AutoSize = true;
            this.chkParse.Location = new System.Drawing.Point(3, 65);
            this.chkParse.Name = "chkParse";
            this.chkParse.Size = new System.Drawing.Size(109, 19);
            this.chkParse.TabIndex = 4;
            this.chkParse.Text = "&Parse this way...";
            this.chkParse.UseVisualStyleBackColor = true;
            this.chkParse.CheckedChanged += new System.EventHandler(this.chkStepValue_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Set the value of this &step...";
            // 
            // chkPredefinedValue
            // 
            this.chkPredefinedValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkPredefinedValue.AutoSize = true;
            this.chkPredefinedValue.Location = new System.Drawing.Point(3, 311);
            this.chkPredefinedValue.Name = "chkPredefinedValue";
            this.chkPredefinedValue.Size = new System.Drawing.Size(181, 19);
            this.chkPredefinedValue.TabIndex = 9;
            this.chkPredefinedValue.TabStop = true;
            this.chkPredefinedValue.Text = "to a system generated value...";
            this.chkPredefinedValue.UseVisualStyleBackColor = true;
            this.chkPredefinedValue.CheckedChanged += new System.EventHandler(this.chkStepValue_CheckedChanged);
            // 
            // chkUserValue
            // 
            this.chkUserValue.AutoSize = true;
            this.chkUserValue.Location = new System.Drawing.Point(3, 273);
            this.chkUserValue.Margin = new System.Windows.Forms.Padding(3, 24, 3, 3);
            this.chkUserValue.Name = "chkUserValue";
            this.chkUserValue.Size = new System.Drawing.Size(132, 19);
            this.chkUserValue.TabIndex = 7;
            this.chkUserValue.TabStop = true;
            this.chkUserValue.Text = "to a new text &value...";
            this.chkUserValue.UseVisualStyleBackColor = true;
            this.chkUserValue.CheckedChanged += new System.EventHandler(this.chkStepValue_CheckedChanged);
            // 
            // chkStepValue
            // 
            this.chkStepValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkStepValue.AutoSize = true;
            this.chkStepValue.Location = new System.Drawing.Point(3, 35);
            this.chkStepValue.Name = "chkStepValue";
            this.chkStepValue.Size = new System.Drawing.Size(156, 19);
            this.chkStepValue.TabIndex = 2;
            this.chkStepValue.TabStop = true;
            this.chkStepValue.Text = "to the value in this step...";
            this.chkStepValue.UseVisualStyleBackColor = true;
            this.chkStepValue.CheckedChanged += new System.EventHandler(this.chkStepValue_CheckedChanged);
            // 
            // chkAllowIndirect
            // 
            this.chkAllowIndirect.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.chkAllowIndirect, 2);
            this.chkAllowIndirect.Location = new System.Drawing.Point(3, 345);
            this.chkAllowIndirect.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.chkAllowIndirect.Name = "chkAllowIndirect";
            this.chkAllowIndirect.Size = new System.Drawing.Size(218, 19);
            this.chkAllowIndirect.TabIndex = 11;
            this.chkAllowIndirect.Text = "&Allow indirect references (advanced)";
            this.chkAllowIndirect.UseVisualStyleBackColor = true;
            // 
            // pnlParsingOptions
            // 
            this.pnlParsingOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.SetColumnSpan(this.pnlParsingOptions, 2);
            this.pnlParsingOptions.Controls.Add(this.pnlParseText);
            this.pnlParsingOptions.Controls.Add(this.pnlFind);
            this.pnlParsingOptions.Controls.Add(this.pnlReplace);
            this.pnlParsingOptions.Controls.Add(this.pnlDelimited);
            this.pnlParsingOptions.Location = new System.Drawing.Point(0, 112);
            this.pnlParsingOptions.Margin = new System.Windows.Forms.Padding(0);
            this.pnlParsingOptions.Name = "pnlParsingOptions";
            this.pnlParsingOptions.Size = new System.Drawing.Size(515, 137);
            this.pnlParsingOptions.TabIndex = 6;
            // 
            // pnlParseText
            // 
            this.pnlParseText.AutoSize = true;
            this.pnlParseText.ColumnCount = 5;
            this.pnlParseText.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlParseText.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlParseText.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlParseText.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlParseText.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlParseText.Controls.Add(this.lblCopyParse, 2, 0);
            this.pnlParseText.Controls.Add(this.label3, 4, 0);
            this.pnlParseText.Controls.Add(this.txtStartParse, 1, 0);
            this.pnlParseText.Controls.Add(this.txtParseLength, 3, 0);
            this.pnlParseText.Controls.Add(this.lblStartWithParse, 0, 0);
            this.pnlParseText.Location = new System.Drawing.Point(7, 29);
            this.pnlParseText.Name = "pnlParseText";
            this.pnlParseText.RowCount = 1;
            this.pnlParseText.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlParseText.Size = new System.Drawing.Size(416, 29);
            this.pnlParseText.TabIndex = 0;
            this.pnlParseText.Visible = false;
            // 
            // lblCopyParse
            // 
            this.lblCopyParse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCopyParse.AutoSize = true;
            this.lblCopyParse.Location = new System.Drawing.Point(224, 7);
            this.lblCopyParse.Name = "lblCopyParse";
            this.lblCopyParse.Size = new System.Drawing.Size(42, 15);
            this.lblCopyParse.TabIndex = 3;
            this.lblCopyParse.Text = "copy...";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(355, 7);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 15);
            this.label3.TabIndex = 0;
            this.label3.Text = "characters";
            // 
            // txtStartParse
            // 
            this.txtStartParse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStartParse.Location = new System.Drawing.Point(141, 3);
            this.txtStartParse.Name = "txtStartParse";
            this.txtStartParse.Size = new System.Drawing.Size(77, 23);
            this.txtStartParse.TabIndex = 2;
            // 
            // txtParseLength
            // 
            this.txtParseLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtParseLength.Location = new System.Drawing.Point(272, 3);
            this.txtParseLength.Name = "txtParseLength";
            this.txtParseLength.Size = new System.Drawing.Size(77, 23);
            this.txtParseLength.TabIndex = 4;
            // 
            // lblStartWithParse
            // 
            this.lblStartWithParse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblStartWithParse.AutoSize = true;
            this.lblStartWithParse.Location = new System.Drawing.Point(0, 7);
            this.lblStartWithParse.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblStartWithParse.Name = "lblStartWithParse";
            this.lblStartWithParse.Size = new System.Drawing.Size(135, 15);
            this.lblStartWithParse.TabIndex = 1;
            this.lblStartWithParse.Text = "Starting with character...";
            // 
            // pnlFind
            // 
            this.pnlFind.AutoSize = true;
            this.pnlFind.ColumnCount = 4;
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlFind.Controls.Add(this.cmbEndDelimiter, 3, 0);
            this.pnlFind.Controls.Add(this.cmbStartDelimiter, 0, 0);
            this.pnlFind.Controls.Add(this.label9, 2, 0);
            this.pnlFind.Controls.Add(this.label10, 0, 0);
            this.pnlFind.Location = new System.Drawing.Point(7, -1);
            this.pnlFind.Name = "pnlFind";
            this.pnlFind.RowCount = 1;
            this.pnlFind.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlFind.Size = new System.Drawing.Size(416, 29);
            this.pnlFind.TabIndex = 3;
            this.pnlFind.Visible = false;
            // 
            // cmbEndDelimiter
            // 
            this.cmbEndDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEndDelimiter.FormattingEnabled = true;
            this.cmbEndDelimiter.Location = new System.Drawing.Point(286, 3);
            this.cmbEndDelimiter.Name = "cmbEndDelimiter";
            this.cmbEndDelimiter.Size = new System.Drawing.Size(127, 23);
            this.cmbEndDelimiter.TabIndex = 3;
            // 
            // cmbStartDelimiter
            // 
            this.cmbStartDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStartDelimiter.FormattingEnabled = true;
            this.cmbStartDelimiter.Location = new System.Drawing.Point(111, 3);
            this.cmbStartDelimiter.Name = "cmbStartDelimiter";
            this.cmbStartDelimiter.Size = new System.Drawing.Size(127, 23);
            this.cmbStartDelimiter.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(244, 7);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(36, 15);
            this.label9.TabIndex = 2;
            this.label9.Text = "and...";
            // 
            // label10
            // 
            this.label10.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(0, 7);
            this.label10.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(105, 15);
            this.label10.TabIndex = 0;
            this.label10.Text = "&Between this text...";
            // 
            // pnlReplace
            // 
            this.pnlReplace.AutoSize = true;
            this.pnlReplace.ColumnCount = 4;
            this.pnlReplace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlReplace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlReplace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlReplace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlReplace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlReplace.Controls.Add(this.cmbReplace, 1, 0);
            this.pnlReplace.Controls.Add(this.cmbReplaceWith, 3, 0);
            this.pnlReplace.Controls.Add(this.label6, 2, 0);
            this.pnlReplace.Controls.Add(this.label8, 0, 0);
            this.pnlReplace.Location = new System.Drawing.Point(7, 98);
            this.pnlReplace.Name = "pnlReplace";
            this.pnlReplace.RowCount = 1;
            this.pnlReplace.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlReplace.Size = new System.Drawing.Size(473, 29);
            this.pnlReplace.TabIndex = 2;
            this.pnlReplace.Visible = false;
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(292, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(39, 15);
            this.label6.TabIndex = 2;
            this.label6.Text = "with...";
            // 
            // label8
            // 
            this.label8.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(0, 7);
            this.label8.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(148, 15);
            this.label8.TabIndex = 0;
            this.label8.Text = "Repla&ce all occurrence of...";
            // 
            // pnlDelimited
            // 
            this.pnlDelimited.AutoSize = true;
            this.pnlDelimited.ColumnCount = 4;
            this.pnlDelimited.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDelimited.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlDelimited.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlDelimited.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlDelimited.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlDelimited.Controls.Add(this.label5, 2, 0);
            this.pnlDelimited.Controls.Add(this.txtElementNumber, 3, 0);
            this.pnlDelimited.Controls.Add(this.label7, 0, 0);
            this.pnlDelimited.Controls.Add(this.cmbDelimiter, 1, 0);
            this.pnlDelimited.Location = new System.Drawing.Point(3, 62);
            this.pnlDelimited.Name = "pnlDelimited";
            this.pnlDelimited.RowCount = 1;
            this.pnlDelimited.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDelimited.Size = new System.Drawing.Size(420, 29);
            this.pnlDelimited.TabIndex = 1;
            this.pnlDelimited.Visible = false;
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(238, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 15);
            this.label5.TabIndex = 2;
            this.label5.Text = "copy &element...";
            // 
            // txtElementNumber
            // 
            this.txtElementNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtElementNumber.Location = new System.Drawing.Point(332, 3);
            this.txtElementNumber.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.txtElementNumber.Name = "txtElementNumber";
            this.txtElementNumber.Size = new System.Drawing.Size(88, 23);
            this.txtElementNumber.TabIndex = 3;
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(0, 7);
            this.label7.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(141, 15);
            this.label7.TabIndex = 0;
            this.label7.Text = "&Using this as a delimiter...";
            // 
            // cmbDelimiter
            // 
            this.cmbDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDelimiter.FormattingEnabled = true;
            this.cmbDelimiter.Location = new System.Drawing.Point(147, 3);
            this.cmbDelimiter.Name = "cmbDelimiter";
            this.cmbDelimiter.Size = new System.Drawing.Size(85, 23);
            this.cmbDelimiter.TabIndex = 1;
            // 
            // ccTextValue
            // 
            this.ccTextValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ccTextValue.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccTextValue.Location = new System.Drawing.Point(190, 249);
            this.ccTextValue.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.ccTextValue.MaxLength = 2147483647;
            this.ccTextValue.Multiline = true;
            this.ccTextValue.Name = "ccTextValue";
            this.ccTextValue.ObjectName = null;
            this.ccTextValue.Prompt = "";
            this.ccTextValue.ShowColumnButton = false;
            this.ccTextValue.Size = new System.Drawing.Size(322, 54);
            this.ccTextValue.SQL = "";
            this.ccTextValue.SQLFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccTextValue.TabIndex = 8;
            // 
            // cmbSourceStep
            // 
            this.cmbSourceStep.AllowCustomValues = false;
            this.cmbSourceStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSourceStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbSourceStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSourceStep.FormattingEnabled = true;
            this.cmbSourceStep.Location = new System.Drawing.Point(190, 33);
            this.cmbSourceStep.Name = "cmbSourceStep";
            this.cmbSourceStep.ShowStepContextMenu = true;
            this.cmbSourceStep.Size = new System.Drawing.Size(322, 24);
            this.cmbSourceStep.StepName = null;
            this.cmbSourceStep.TabIndex = 3;
            this.cmbSourceStep.Value = null;
            // 
            // cmbTargetStep
            // 
            this.cmbTargetStep.AllowCustomValues = false;
            this.cmbTargetStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbTargetStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbTargetStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTargetStep.FormattingEnabled = true;
            this.cmbTargetStep.Location = new System.Drawing.Point(190, 3);
            this.cmbTargetStep.Name = "cmbTargetStep";
            this.cmbTargetStep.ShowStepContextMenu = true;
            this.cmbTargetStep.Size = new System.Drawing.Size(322, 24);
            this.cmbTargetStep.StepName = null;
            this.cmbTargetStep.TabIndex = 1;
            this.cmbTargetStep.Value = null;
            this.cmbTargetStep.SelectedIndexChanged += new System.EventHandler(this.cmbTargetStep_SelectedIndexChanged);
            // 
            // parseHeader
            // 
            this.parseHeader.AllowClicking = false;
            this.parseHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.SetColumnSpan(this.parseHeader, 2);
            this.parseHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
            this.parseHeader.Location = new System.Drawing.Point(3, 92);
            this.parseHeader.Name = "parseHeader";
            this.parseHeader.Size = new System.Drawing.Size(509, 17);
            this.parseHeader.TabIndex = 9;
            this.parseHeader.Text = "Parsing Options";
            // 
            // btnMFHelp
            // 
            this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMFHelp.AutoSize = true;
            this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnMFHelp.HelpID = "WF_SETSTEPVALUE";
            this.btnMFHelp.Location = new System.Drawing.Point(7, 84);
            this.btnMFHelp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnMFHelp.Name = "btnMFHelp";
            this.btnMFHelp.Size = new System.Drawing.Size(76, 25);
            this.btnMFHelp.TabIndex = 2;
            this.btnMFHelp.Text = "&Help";
            this.btnMFHelp.UseVisualStyleBackColor = true;
            // 
            // cmbReplaceWith
            // 
            this.cmbReplaceWith.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbReplaceWith.FormattingEnabled = true;
            this.cmbReplaceWith.Location = new System.Drawing.Point(337, 3);
            this.cmbReplaceWith.Name = "cmbReplaceWith";
            this.cmbReplaceWith.Size = new System.Drawing.Size(133, 23);
            this.cmbReplaceWith.TabIndex = 4;
            // 
            // cmbReplace
            // 
            this.cmbReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbReplace.FormattingEnabled = true;
            this.cmbReplace.Location = new System.Drawing.Point(154, 3);
            this.cmbReplace.Name = "cmbReplace";
            this.cmbReplace.Size = new System.Drawing.Size(132, 23);
            this.cmbReplace.TabIndex = 4;
            // 
            // frmSetStepValue
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(612, 381);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(604, 365);
            this.Name = "frmSetStepValue";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set Step Value";
            this.Load += new System.EventHandler(this.frmSetStepValue_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.pnlParsingOptions.ResumeLayout(false);
            this.pnlParsingOptions.PerformLayout();
            this.pnlParseText.ResumeLayout(false);
            this.pnlParseText.PerformLayout();
            this.pnlFind.ResumeLayout(false);
            this.pnlFind.PerformLayout();
            this.pnlReplace.ResumeLayout(false);
            this.pnlReplace.PerformLayout();
            this.pnlDelimited.ResumeLayout(false);
            this.pnlDelimited.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion
    }
}
