/*
 * Describes the authoring-side entry for a date/time workflow function with five modes chosen by
 * config.Option: create a date from parts, add an interval, take a difference, extract a part, or
 * convert between UTC and local time. Settings come from Workflow.Parameters through
 * DateTimeOperationConfig.GetConfig. GetConfigSummary, Configure and GetReferences switch on that
 * Option, so each reads only its mode's fields plus the shared TargetStep. The six date-part texts
 * serve Create, IntervalSource and IntervalTarget serve Add and Difference, and ExtractStep or
 * ConvertStep serve the rest. AutoCorrect, by contrast, rewrites every field regardless of mode.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using TelleRa.Workflow;
using TelleRa.Workflow.DateTimeOperationTypes;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionDateTimeOperation : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Execution is not handled here; the call always throws.
            throw new NotSupportedException();
        }

        private Bitmap icon = null;

        public string DisplayName { get { return "Date/Time Operation"; } }

        public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            DateTimeOperationConfig config = DateTimeOperationConfig.GetConfig(Workflow.Parameters);
            string summary = "";

            // Each branch leaves a [TARGET] placeholder, which is filled with the target step once
            // after the branches. An Option matching none of them yields an empty summary.
            if (config.Option == DateTimeOption.Create)
                summary = "Create a new date and put into [TARGET]";
            else if (config.Option == DateTimeOption.Add)
            {
                // IntervalSource is inserted as typed, while IntervalTarget goes through
                // MakeStepName and the interval's display name is lowercased. Example: Option Add,
                // IntervalSource 3 and an interval shown as Days gives "Add 3 days to " followed
                // by the MakeStepName form of IntervalTarget.
                summary = "Add " + config.IntervalSource + " " + EnumDescription<DateTimeInterval>.GetDisplayName(config.Interval).ToLower() + " to " + DotNet.Utility.MakeStepName(config.IntervalTarget) + " and put into [TARGET]";
            }
            else if (config.Option == DateTimeOption.Difference)
            {
                summary = "Return number of " + EnumDescription<DateTimeInterval>.GetDisplayName(config.Interval).ToLower() + " between " + config.IntervalSource + " and " + DotNet.Utility.MakeStepName(config.IntervalTarget) + " into [TARGET]";
            }
            else if (config.Option == DateTimeOption.Extract)
            {
                summary = "Extract the " + EnumDescription<DateTimeInterval>.GetDisplayName(config.ExtractInterval).ToLower() + " from " + DotNet.Utility.MakeStepName(config.ExtractStep) + " and put into [TARGET]";
            }
            else if (config.Option == DateTimeOption.Convert)
            {
                // ToLocal false means the conversion is to UTC/GMT; true means to local time.
                if (!config.ToLocal)
                    summary = "Convert the date/time in " + DotNet.Utility.MakeStepName(config.ConvertStep) + " to UTC/GMT and put into [TARGET]";
                else
                    summary = "Convert the date/time in " + DotNet.Utility.MakeStepName(config.ConvertStep) + " to local time and put into [TARGET]";
            }

            summary = summary.Replace("[TARGET]", DotNet.Utility.MakeStepName(config.TargetStep));

            return summary;
        }
        public WorkflowEventType SupportedEvent { get { return WorkflowEventType.NetworkIDChange; } }

        public string UniqueID { get { return "*DTE"; } }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Cached after the first successful load; a failed load is swallowed, returns
                    // null and is retried on the next get.
                    if (icon == null)
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.DateTime.png"));
                }
                catch { }
                return icon;
            }
        }
        public string Category { get { return "General"; } }

        public string Description { get { return "Allows you to perform operations with date and/or times."; } }

        public string Author { get { return "TelleRa"; } }

        public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
        {
            DateTimeOperationConfig config = DateTimeOperationConfig.GetConfig(Workflow.Parameters);
            if (Validating)
            {
                // The target step must exist for every option, and this check runs before the
                // option-specific ones.
                if (!Workflow.ParentTask.LibrarySteps.HasStepName(config.TargetStep))
                    throw new Exception("The step configured to receive the date/time result is missing.  The step name is \"" + config.TargetStep + "\".");
                // An Option matching no case below is validated on the target step alone.
                switch (config.Option)
                {
                    // Create's six date parts are texts that may mix literal values with step
                    // references, and each is scanned for references.
                    case DateTimeOption.Create:
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewYear, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewMonth, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewDay, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewHour, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewMinute, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.NewSecond, Workflow.ParentTask, true);
                        break;
                    case DateTimeOption.Add:
                    // IntervalSource is scanned as text, while IntervalTarget, ConvertStep and
                    // ExtractStep are each checked as a single step reference through
                    // ConfirmStepReference.
                    case DateTimeOption.Difference:
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.IntervalSource, Workflow.ParentTask, true);
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReference(config.IntervalTarget, Workflow.ParentTask, false);
                        break;
                    case DateTimeOption.Convert:
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReference(config.ConvertStep, Workflow.ParentTask, false);
                        break;
                    case DateTimeOption.Extract:
                        DotNet.Authoring.AuthoringUtility.ConfirmStepReference(config.ExtractStep, Workflow.ParentTask, false);
                        break;
                }
                return true;
            }
            else
            {
                // Cancel reports failure, and any other dialog result counts as configured; the
                // form is disposed when the block ends.
                using (frmDateTimeConfigure configForm = new frmDateTimeConfigure(Workflow))
                {
                    if (configForm.ShowDialog() == DialogResult.Cancel)
                        return false;
                }
            }
            return true;
        }

        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
            // Other change types return before parsing. Deletions pass this guard and are re-saved
            // at the end without edits.
            if (Change != ChangeType.StepRenamed && Change != ChangeType.StepDeleted)
                return;
            DateTimeOperationConfig config = DateTimeOperationConfig.GetConfig(Workflow.Parameters);
            if (Change == ChangeType.StepRenamed)
            {
                // TargetStep, ExtractStep and ConvertStep hold bare step names and are matched
                // exactly. The six date parts and IntervalSource are texts whose embedded
                // references UpdateStepReferences rewrites.
                if (config.TargetStep == Source.ToString())
                    config.TargetStep = Target.ToString();
                config.NewYear = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewYear, Source.ToString(), Target.ToString());
                config.NewMonth = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewMonth, Source.ToString(), Target.ToString());
                config.NewDay = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewDay, Source.ToString(), Target.ToString());
                config.NewHour = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewHour, Source.ToString(), Target.ToString());
                config.NewMinute = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewMinute, Source.ToString(), Target.ToString());
                config.NewSecond = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.NewSecond, Source.ToString(), Target.ToString());
                config.IntervalSource = DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.IntervalSource, Source.ToString(), Target.ToString());
                // IntervalTarget may hold either the bare step name or its MakeStepName form, so
                // both are checked. The second test also requires IsStep to recognise the value as
                // a step.
                if (config.IntervalTarget == Source.ToString())
                    config.IntervalTarget = Target.ToString();
                if (DotNet.Utility.IsStep(config.IntervalTarget) && config.IntervalTarget == DotNet.Utility.MakeStepName(Source.ToString()))
                {
                    config.IntervalTarget = DotNet.Utility.MakeStepName(Target.ToString());
                }
                if (config.ExtractStep == Source.ToString())
                    config.ExtractStep = Target.ToString();
                if (config.ConvertStep == Source.ToString())
                    config.ConvertStep = Target.ToString();
            }
            // Runs for both renames and deletions, so Parameters are rewritten even when nothing
            // changed.
            Workflow.Parameters = config.SaveToBytes();
        }

        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TelleRa.DotNet.Authoring.TaskReferences References)
        {
            DateTimeOperationConfig config = DateTimeOperationConfig.GetConfig(Workflow.Parameters);
            // The target step is reported for every option.
            References.AddStep(config.TargetStep);
            switch (config.Option)
            {
                case DateTimeOption.Create:
                    // Date parts are reported only when IsStep recognises them as step values, so
                    // literal numbers are skipped.
                    if (DotNet.Utility.IsStep(config.NewDay))
                        References.AddStep(config.NewDay);
                    if (DotNet.Utility.IsStep(config.NewHour))
                        References.AddStep(config.NewHour);
                    if (DotNet.Utility.IsStep(config.NewMinute))
                        References.AddStep(config.NewMinute);
                    if (DotNet.Utility.IsStep(config.NewMonth))
                        References.AddStep(config.NewMonth);
                    if (DotNet.Utility.IsStep(config.NewSecond))
                        References.AddStep(config.NewSecond);
                    if (DotNet.Utility.IsStep(config.NewYear))
                        References.AddStep(config.NewYear);
                    break;
                case DateTimeOption.Add:
                case DateTimeOption.Difference:
                    // IntervalSource is reported only when it is a step value, while
                    // IntervalTarget is always reported.
                    if (DotNet.Utility.IsStep(config.IntervalSource))
                        References.AddStep(config.IntervalSource);
                    References.AddStep(config.IntervalTarget);
                    break;
                case DateTimeOption.Extract:
                    References.AddStep(config.ExtractStep);
                    break;
                case DateTimeOption.Convert:
                    References.AddStep(config.ConvertStep);
                    break;
            }
        }

        public Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // Builds a fresh configuration form for the workflow and hands it to the capture
            // helper to produce the preview image.
            return TelleRa.DotNet.Authoring.AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmDateTimeConfigure(Workflow));
        }
    }
}
