/*
 * Workflow function that opens a modal map window showing devices and markers, and supports the
 * authoring tools around it. Each method rebuilds a GPSTrackingConfig from the workflow line's
 * parameter bytes. Configure, AutoCorrect and GetReferences then write the config back or report
 * the steps it names, so the fields each of them touches must stay in step with one another.
 * Execute keeps the open window in a static field, so at most one window is shown at a time across
 * all instances, and the window is disposed and the field cleared when it closes.
 */
using System;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet;
using System.Windows.Forms;
using System.IO;
using TelleRa.AppRuntime;

using System.Data.OleDb;

namespace TelleRa.DotNet.Workflow
{
    public class functionGPSViewTrackingMap : MFFunctionInterface, MFFunctionReferences , MFFunctionPeekConfigurationInterface 
    {
        /// <summary>
        /// Shared by all instances. It is non-null only while a map window is shown, and Execute
        /// uses it to refuse a second window.
        /// </summary>
        private static frmGPSTracking tracker;
        /// <summary>
        /// Cached by the Icon getter after the first successful load.
        /// </summary>
        private System.Drawing.Bitmap icon;

        #region function elements

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // A running window is reused: it is raised and no new one is made. Because this check
            // comes before the config is read, a second call returns without looking at its own
            // parameters.
            if (tracker != null)
            {
                tracker.BringToFront();
                return null;
            }
            GPSTrackingConfig config = GPSTrackingConfig.GetConfig(ExecutionInfo.Parameters);

            // Bail out on auto-engagements.
            if (ExecutionInfo.SessionType == SessionType.AutoEngagement)
            {
                return null;
            }

            // The license key of the running session wins, and the key that Configure stored in
            // the parameters is the fallback. If both are empty, the function reports the missing
            // license and stops.
            string key = ExecutionInfo.CustomerLicenseKey;
            if (key.Length == 0)
            {
                key = config.CustomerKey;
            }

            if (key.Length == 0)
            {
                Err.ShowError(null, "The View Device Map function cannot be used because you are not licensed to use this feature.");
                return null;
            }
            // The chosen key is put into the config handed to the window; the parameter bytes are
            // not rewritten.
            config.CustomerKey = key;

            try
            {
                tracker = new frmGPSTracking(config, ExecutionInfo);
                // ShowDialog blocks until the window closes, so the finally block runs only after
                // the user is done or after construction failed.
                tracker.ShowDialog();
            }
            catch (Exception ex)
            {
                Err.ShowError(null, "The View Device Map function could not be displayed because of an unexpected error: " + ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
            }
            finally
            {
                // Clearing the static field lets the next Execute open a fresh window. Without it,
                // every later call would only try to raise a disposed form.
                if (tracker != null)
                {
                    tracker.Dispose();
                    tracker = null;
                }
            }
            return null;
        }

        public string DisplayName
        {
            get { return "View Device Tracking Map"; }
        }

        /// <summary>
        /// Builds a one-line description from the grid steps of whichever marker settings exist.
        /// With device step A and static step B, the result is "View device locations of users in
        /// {S:A}, view markers in {S:B}". With neither, it is empty.
        /// </summary>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            GPSTrackingConfig Config = GPSTrackingConfig.GetConfig(Workflow.Parameters);
            string Summary = "";
            if (Config.DeviceMarkerSettings != null)
            {
                Summary = "View device locations of users in {S:" + Config.DeviceMarkerSettings.GridStep + "}";
            }
            if (Config.StaticMarkerSettings != null)
            {
                if (Summary.Length > 0)
                {
                    Summary = Summary + ", view markers in {S:" + Config.StaticMarkerSettings.GridStep + "}";
                }
                else
                {
                    Summary = "View markers in {S:" + Config.StaticMarkerSettings.GridStep + "}";
                }
            }
            return Summary;
        }


        public WorkflowEventType SupportedEvent
        {
            // The flags are combined bitwise, and the set is the same for every workflow line of
            // this function.
            get { return WorkflowEventType.Action | WorkflowEventType.NoResize | WorkflowEventType.KeepRuntimeSize | WorkflowEventType.AllowAutoRepeat | WorkflowEventType.EntryExitOnly; }
        }

        public string UniqueID
        {
            get { return "90FE1C82-EAF8-4404-BD41-5BD14D64CCDF"; }
        }

        public System.Drawing.Bitmap Icon
        {
            get
            {
                // Any failure while loading the embedded image is swallowed, so the getter returns
                // null and tries again on the next call.
                try
                {
                    if (icon == null)
                    {
                        System.Reflection.Assembly thisExe;
                        thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                        System.IO.Stream file = thisExe.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GPSTracking.png");

                        icon = new System.Drawing.Bitmap(file);
                    }
                }
                catch { }
                return icon;
            }
        }

        public string Category
        {
            get { return "GPS / Mapping"; }
        }

        public string Description
        {
            get { return "Opens a window showing devices and markers on a map."; }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // The license check runs, and may rewrite the stored parameters, before the validation
            // or dialog path is chosen, so both paths see the current license key.
            GPSTrackingConfig Config = GPSTrackingConfig.GetConfig(Workflow.Parameters);
            // Check for the advanced GPS pack.
            try
            {
                if (Workflow.DBConnection.LicenseInfo.IsFeatureAvailable(Licensing.SKUS.GPSTracking))
                {
                    // The parameters are rewritten only when the stored key differs, so an
                    // unchanged key causes no save.
                    if (Config.CustomerKey != Workflow.DBConnection.LicenseInfo.LicenseKey)
                    {
                        Config.CustomerKey = Workflow.DBConnection.LicenseInfo.LicenseKey;
                        Workflow.Parameters = Config.SaveToBytes();
                    }
                }
                else
                {
                    // Without the feature, the stored key is blanked and saved before the
                    // exception is thrown, so the parameters no longer carry a key for Execute to
                    // fall back on.
                    Config.CustomerKey = "";
                    Workflow.Parameters = Config.SaveToBytes();

                    throw new WorkflowValidationException("You are not licensed to use the View Device Tracking Map function.  Please contact your sales adivsor to add the Advanced GPS Pack to your license.", true);
                }
            }
            catch (WorkflowValidationException)
            {
                throw;
            }
            catch
            {
            }

            // Validation only checks the saved settings and never shows the dialog. It fails when
            // neither marker set exists, and it validates each set that does exist, passing true
            // only for the device set.
            if (Validating == true)
            {

                if (Config.DeviceMarkerSettings == null && Config.StaticMarkerSettings == null)
                {
                    throw new Exception("The workflow function is configured to show nothing.");
                }

                if (Config.StaticMarkerSettings != null)
                {
                    Config.StaticMarkerSettings.Validate(Workflow.ParentTask, false);
                }

                if (Config.DeviceMarkerSettings != null)
                {
                    Config.DeviceMarkerSettings.Validate(Workflow.ParentTask, true);
                }

                // Verify step references.
                if (Config.ReloadStep != null && Config.ReloadStep.Length > 0)
                {
                    AuthoringUtility.ConfirmStepReference(Config.ReloadStep, Workflow.ParentTask, false);
                }

                if (Config.CenterLatitude != null && Config.CenterLatitude.Length > 0)
                {
                    AuthoringUtility.ConfirmStepReferences(Config.CenterLatitude, Workflow.ParentTask, true);
                }

                if (Config.CenterLongitude != null && Config.CenterLongitude.Length > 0)
                {
                    AuthoringUtility.ConfirmStepReferences(Config.CenterLongitude, Workflow.ParentTask, true);
                }

                // This check comes last, so a line with other faults reports those first.
                if (Workflow.ParentTask.HasWebLayouts == true)
                {
                    throw new WorkflowValidationException("The View Device Tracking Map function provides interactive functionality that cannot be used in a browser-based environment.  This function will do nothing if executed in an app being hosted by the Thin Client Server.", true);
                }
                return true;
            }

            // Continue showing the dialog.
            using (frmGPSTrackingConfig dlg = new frmGPSTrackingConfig(Workflow))
            {
                if (dlg.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
            // Only step renames change anything. The grid steps and the reload step must match the
            // old name exactly. A center coordinate is updated only when its whole value is a step
            // reference whose ConvertStepName result equals the old name.
            GPSTrackingConfig config = GPSTrackingConfig.GetConfig(Workflow.Parameters);
            if (Change == ChangeType.StepRenamed)
            {
                if (config.StaticMarkerSettings != null && config.StaticMarkerSettings.GridStep == Source.ToString())
                {
                    config.StaticMarkerSettings.GridStep = Target.ToString();
                }

                if (config.DeviceMarkerSettings != null && config.DeviceMarkerSettings.GridStep == Source.ToString())
                {
                    config.DeviceMarkerSettings.GridStep = Target.ToString();
                }

                if (config.ReloadStep.Length > 0 && config.ReloadStep == Source.ToString())
                {
                    config.ReloadStep = Target.ToString();
                }

                if (config.CenterLatitude.Length > 0 && Utility.IsStep(config.CenterLatitude) == true && Utility.ConvertStepName(config.CenterLatitude) == Source.ToString())
                {
                    config.CenterLatitude = config.CenterLatitude.Replace(Source.ToString(), Target.ToString());
                }

                if (config.CenterLongitude.Length > 0 && Utility.IsStep(config.CenterLongitude) == true && Utility.ConvertStepName(config.CenterLongitude) == Source.ToString())
                {
                    config.CenterLongitude = config.CenterLongitude.Replace(Source.ToString(), Target.ToString());
                }

                // The Google keys are examined only when the line uses its own keys rather than
                // the system settings, which matches GetReferences.
                if (config.UseSystemSettings == false)
                {
                    if (Utility.IsStep(config.GoogleAPIKey) == true)
                    {
                        config.GoogleAPIKey = AuthoringUtility.UpdateStepReferences(config.GoogleAPIKey, Source.ToString(), Target.ToString());
                    }
                    if (Utility.IsStep(config.GoogleSecretSigningKey) == true)
                    {
                        config.GoogleSecretSigningKey = AuthoringUtility.UpdateStepReferences(config.GoogleSecretSigningKey, Source.ToString(), Target.ToString());
                    }
                }

                // Save the modified configuration.
                Workflow.Parameters = config.SaveToBytes();
            }
        }

        /// <summary>
        /// Reports the same fields that AutoCorrect rewrites, under the same conditions, so the
        /// task knows every step this line depends on. Center coordinates are passed through
        /// ConvertStepName, while the Google keys are added as stored.
        /// </summary>
        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TaskReferences References)
        {
            GPSTrackingConfig config = GPSTrackingConfig.GetConfig(Workflow.Parameters);
            if (config.DeviceMarkerSettings != null)
            {
                References.AddStep(config.DeviceMarkerSettings.GridStep);
            }
            if (config.StaticMarkerSettings != null)
            {
                References.AddStep(config.StaticMarkerSettings.GridStep);
            }
            if (config.ReloadStep.Length > 0)
            {
                References.AddStep(config.ReloadStep);
            }
            if (config.CenterLatitude.Length > 0 && Utility.IsStep(config.CenterLatitude) == true)
            {
                References.AddStep(Utility.ConvertStepName(config.CenterLatitude));
            }
            if (config.CenterLongitude.Length > 0 && Utility.IsStep(config.CenterLongitude) == true)
            {
                References.AddStep(Utility.ConvertStepName(config.CenterLongitude));
            }
            if (config.UseSystemSettings == false)
            {
                if (Utility.IsStep(config.GoogleAPIKey))
                {
                    References.AddStep(config.GoogleAPIKey);
                }
                if (Utility.IsStep(config.GoogleSecretSigningKey))
                {
                    References.AddStep(config.GoogleSecretSigningKey);
                }
            }
        }

        public System.Drawing.Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // A new configuration dialog is built for the workflow line and handed to the capture
            // routine.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmGPSTrackingConfig(Workflow));
        }
        #endregion
    }
}
