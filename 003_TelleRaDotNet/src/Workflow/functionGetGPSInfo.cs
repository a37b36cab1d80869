/*
 * Handles authoring-time behaviour for the workflow function that writes GPS values into up to
 * seven steps: latitude, longitude, heading, speed, altitude, horizontal precision and vertical
 * precision. Each method parses a fresh GetGPSInfoConfig from Workflow.Parameters, so nothing is
 * shared between calls except the cached icon. GetConfigSummary and GetReferences only read that
 * config, while Configure and AutoCorrect can change it. The dialog path of Configure edits it
 * through frmGetGPSInformation, and AutoCorrect writes changes back with SaveToBytes. Execute is
 * not implemented here, so running the function goes through some other path.
 */
using System;
using System.Web;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Security;
using System.Security.Principal;
using System.Management;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Implements the Get GPS Information workflow function
    /// </summary>
    public partial class functionGetGPSInfo : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        /// <summary>
        /// Throws NotSupportedException on every call, so nothing in this class actually reads GPS
        /// data.
        /// </summary>
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores the icon
        /// </summary>
        private Bitmap icon = null;

        #region MFFunctionInterface Members

        /// <summary>
        /// Gets the name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "Get GPS Information";
            }
        }

        /// <summary>
        /// Returns the summary of the workflow
        /// </summary>
        /// <returns></returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            // The summary is built as two parallel lists: value1 collects field labels and value2
            // collects the matching step names. Each entry is followed by a comma, and the
            // trailing comma is trimmed at the end.
            GetGPSInfoConfig config = GetGPSInfoConfig.GetConfig(Workflow.Parameters);
            string value1 = "";
            string value2 = "";

            //Big method to make sure all mappings were properly created.
            if (config.LatitudeStep.Length > 0 || config.LongitudeStep.Length > 0)
            {
                // When both latitude and longitude are mapped, they are reported together under
                // the single label "coordinates".
                if (config.LongitudeStep.Length > 0 && config.LatitudeStep.Length > 0)
                {
                    value1 += "coordinates,";
                    // If latitude and longitude share one step, that step is named once. For
                    // example, both set to "Pos" adds one name, while "Lat" and "Lon" add two
                    // names.
                    if (config.LongitudeStep == config.LatitudeStep)
                    {
                        value2 += Utility.MakeStepName(config.LatitudeStep) + ",";
                    }
                    else
                    {
                        value2 += Utility.MakeStepName(config.LatitudeStep) + "," + Utility.MakeStepName(config.LongitudeStep) + ",";
                    }
                }
                else if (config.LongitudeStep.Length > 0)
                {
                    // Only longitude is mapped here. The else branch below covers latitude alone,
                    // because the outer test guarantees that at least one of the two is non-empty.
                    value1 += "longitude,";
                    value2 += Utility.MakeStepName(config.LongitudeStep) + ",";
                }
                else
                {
                    value1 += "latitute,";
                    value2 += Utility.MakeStepName(config.LatitudeStep) + ",";
                }
            }
            // The remaining fields are each appended on their own, so the label order is fixed:
            // coordinates, heading, speed, altitude, horizontal accuracy, vertical accuracy.
            // Example: latitude "Lat", longitude "Lon" and speed "Spd" give value1
            // "coordinates,speed,". After trimming it reads "Put GPS coordinates,speed into"
            // followed by the three step names.
            if (config.HeadingStep.Length > 0)
            {
                value1 += "heading,";
                value2 += Utility.MakeStepName(config.HeadingStep) + ",";
            }
            if (config.SpeedStep.Length > 0)
            {
                value1 += "speed,";
                value2 += Utility.MakeStepName(config.SpeedStep) + ",";
            }
            if (config.AltitudeStep.Length > 0)
            {
                value1 += "altitude,";
                value2 += Utility.MakeStepName(config.AltitudeStep) + ",";
            }
            if (config.HorizontalPrecisionStep.Length > 0)
            {
                value1 += "horizontal accuracy,";
                value2 += Utility.MakeStepName(config.HorizontalPrecisionStep) + ",";
            }
            if (config.VerticalPrecisionStep.Length > 0)
            {
                value1 += "vertical accuracy,";
                value2 += Utility.MakeStepName(config.VerticalPrecisionStep) + ",";
            }

            //Shave off trailing comma
            value2 = value2.TrimEnd(",".ToCharArray());
            // TrimEnd removes every trailing comma character, not just one. Neither list ends up
            // with a dangling separator.
            value1 = value1.TrimEnd(",".ToCharArray());

            // The two lists grow together, so both are empty exactly when no field is mapped. That
            // case yields the warning text instead of a sentence.
            if (value1.Length == 0 || value2.Length == 0)
            {
                return "GPS configured incorrectly.  Please open and correct configuration.";
            }
            else
            {
                return "Put GPS " + value1 + " into " + value2;
            }
        }

        /// <summary>
        /// Returns that this workflow supports button-based events and auto-execute visits
        /// </summary>
        public WorkflowEventType SupportedEvent
        {
            get
            {
                // The event types are combined with a bitwise OR. The function offers button
                // workflows as well as the two auto-execute events, unlike the button-only
                // functions alongside it.
                return WorkflowEventType.ButtonWorkflow | WorkflowEventType.AutoExecuteStartVisit | WorkflowEventType.AutoExecuteTaskStart;
            }
        }

        /// <summary>
        /// ID of the UniqueFunctionID
        /// </summary>
        public string UniqueID
        {
            get
            {
                // Saved workflows carry this value in FunctionID, and other validation code
                // compares FunctionID against UniqueID. The string has to stay fixed for those
                // matches to keep working.
                return "MF_GPS";
            }
        }

        /// <summary>
        /// Gets the icon
        /// </summary>
        public Bitmap Icon
        {
            get
            {
                try
                {
                    // The bitmap is loaded from the embedded resource on first use and cached in
                    // the field. If loading fails, the empty catch leaves icon null: this call
                    // returns null and the next call tries the load again.
                    if (icon == null)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // The manifest resource name includes a space, and it must match the
                        // embedded file name exactly or the load fails.
                        icon = new Bitmap(assembly.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GPS Information.png"));
                    }
                }
                catch { }
                return icon;
            }
        }

        /// <summary>
        /// Returns the category
        /// </summary>
        public string Category
        {
            get
            {
                return "GPS / Mapping";
            }
        }

        /// <summary>
        /// Returns the description
        /// </summary>
        public string Description
        {
            get
            {
                return "Retrieves the GPS information from the device and puts it into your chosen steps.";
            }
        }

        /// <summary>
        /// Author
        /// </summary>
        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        /// <summary>
        /// Configures the function
        /// </summary>
        /// <param name="Workflow">The target workflow</param>
        /// <param name="Validating">Whether or not this is a validation call or a configuration call</param>
        /// <returns>True if successful, false if the user cancelled</returns>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // The config is parsed once, before the branch, because both paths use it. The
            // validation path checks it, and the dialog path receives this same instance.
            GetGPSInfoConfig config = GetGPSInfoConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                LibraryStepCollection steps = Workflow.ParentTask.LibrarySteps;

                // Each field is checked only when it is non-null and non-empty. An unmapped field
                // is allowed, but a mapped one must still name an existing step. Failures throw a
                // plain Exception, not a WorkflowValidationException.
                if (config.LatitudeStep != null && config.LatitudeStep.Length > 0 && !steps.HasStepName(config.LatitudeStep))
                {
                    throw new Exception("The step configured to put the latitude into is missing.  Step name is \"" + config.LatitudeStep + "\".");
                }
                if (config.LongitudeStep != null && config.LongitudeStep.Length > 0 && !steps.HasStepName(config.LongitudeStep))
                {
                    throw new Exception("The step configured to put the longitude into is missing.  Step name is \"" + config.LongitudeStep + "\".");
                }
                if (config.HeadingStep != null && config.HeadingStep.Length > 0 && !steps.HasStepName(config.HeadingStep))
                {
                    throw new Exception("The step configured to put the heading into is missing.  Step name is \"" + config.HeadingStep + "\".");
                }
                if (config.SpeedStep != null && config.SpeedStep.Length > 0 && !steps.HasStepName(config.SpeedStep))
                {
                    throw new Exception("The step configured to put the speed into is missing.  Step name is \"" + config.SpeedStep + "\".");
                }
                if (config.AltitudeStep != null && config.AltitudeStep.Length > 0 && !steps.HasStepName(config.AltitudeStep))
                {
                    throw new Exception("The step configured to put the altitude into is missing.  Step name is \"" + config.AltitudeStep + "\".");
                }
                if (config.HorizontalPrecisionStep != null && config.HorizontalPrecisionStep.Length > 0 && !steps.HasStepName(config.HorizontalPrecisionStep))
                {
                    throw new Exception("The step configured to put the horizontal dilution of precision into is missing.  Step name is \"" + config.HorizontalPrecisionStep + "\".");
                }
                if (config.VerticalPrecisionStep != null && config.VerticalPrecisionStep.Length > 0 && !steps.HasStepName(config.VerticalPrecisionStep))
                {
                    throw new Exception("The step configured to put the vertical dilution of precision into is missing.  Step name is \"" + config.VerticalPrecisionStep + "\".");
                }
                // Runs after the per-step checks pass and rejects a configuration that maps no
                // field at all. It checks all seven fields, matching the "incorrectly configured"
                // case in the summary.
                if (config.LatitudeStep.Length == 0 && config.LongitudeStep.Length == 0 && config.HeadingStep.Length == 0 &&
                    config.SpeedStep.Length == 0 && config.HorizontalPrecisionStep.Length == 0 && config.VerticalPrecisionStep.Length == 0 &&
                    config.AltitudeStep.Length == 0)
                {
                    throw new Exception("The Get GPS Information function hasn't been configured to capture anything.");
                }
                return true;
            }

            // The dialog receives the already-parsed config along with the workflow.
            using (frmGetGPSInformation frm = new frmGetGPSInformation(Workflow, config))
            {
                // Only DialogResult.OK counts as success. Any other result, such as Cancel or
                // closing the window, returns false. The other functions' dialogs only test for
                // Cancel.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Auto corrects a reference change
        /// CHANGE TYPES: StepNameChanged  = Source = old step name, Target = new step name
        /// UpgradeParameters - can't be rolled back..
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // The config is parsed before the change type is checked. Change types other than
            // StepRenamed, including UpgradeParameters, leave the workflow untouched.
            GetGPSInfoConfig config = GetGPSInfoConfig.GetConfig(Workflow.Parameters);

            if (Change == ChangeType.StepRenamed)
            {
                // Each field is compared to the old name on its own, so every field using the
                // renamed step is updated. For example, if latitude and longitude both use "Pos"
                // and it becomes "Loc", both change.
                if (config.LatitudeStep != null && Source.ToString() == config.LatitudeStep)
                {
                    config.LatitudeStep = Target.ToString();
                }
                if (config.LongitudeStep != null && Source.ToString() == config.LongitudeStep)
                {
                    config.LongitudeStep = Target.ToString();
                }
                if (config.HeadingStep != null && Source.ToString() == config.HeadingStep)
                {
                    config.HeadingStep = Target.ToString();
                }
                if (config.SpeedStep != null && Source.ToString() == config.SpeedStep)
                {
                    config.SpeedStep = Target.ToString();
                }
                if (config.AltitudeStep != null && Source.ToString() == config.AltitudeStep)
                {
                    config.AltitudeStep = Target.ToString();
                }
                if (config.HorizontalPrecisionStep != null && Source.ToString() == config.HorizontalPrecisionStep)
                {
                    config.HorizontalPrecisionStep = Target.ToString();
                }
                if (config.VerticalPrecisionStep != null && Source.ToString() == config.VerticalPrecisionStep)
                {
                    config.VerticalPrecisionStep = Target.ToString();
                }

                // Parameters are rewritten on every StepRenamed call, even when no field matched
                // the old name.
                Workflow.Parameters = config.SaveToBytes();
            }
        }


        #endregion

        #region MFFunctionReferences Members

        /// <summary>
        /// Returns the step references available in the function
        /// </summary>
        /// <param name="Workflow"></param>
        /// <param name="References"></param>
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            GetGPSInfoConfig config = GetGPSInfoConfig.GetConfig(Workflow.Parameters);

            // All seven fields are passed to AddStep unconditionally, including unmapped ones,
            // unlike the empty-name filtering done in Configure.
            References.AddStep(config.LatitudeStep);
            References.AddStep(config.LongitudeStep);
            References.AddStep(config.HeadingStep);
            References.AddStep(config.SpeedStep);
            References.AddStep(config.AltitudeStep);
            References.AddStep(config.HorizontalPrecisionStep);
            References.AddStep(config.VerticalPrecisionStep);
        }


        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        /// <summary>
        /// Gets the bitmap image of the function configuration dialog window
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            // The snapshot form is built from a freshly parsed config, so the captured image
            // reflects the currently saved parameters.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmGetGPSInformation(Workflow, GetGPSInfoConfig.GetConfig(Workflow.Parameters)));
        }

        #endregion
    }
}
