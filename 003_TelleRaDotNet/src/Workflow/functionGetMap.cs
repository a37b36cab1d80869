/*
 * Workflow function that gets a map into a target step; the code here covers its summary, license
 * check, validation, step renames, reference listing and line comparison. Each method decodes
 * GetMapConfig from the line's parameter bytes. The fields treated as step references must match
 * across Configure, AutoCorrect and GetReferences. The coordinates, map type and zoom count as
 * references only when their value is a step reference. The target step is always a reference, and
 * the custom feature text may embed several.
 */
using System;

using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;

using System.Windows.Forms;
using System.IO;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Licensing;

namespace TelleRa.DotNet.Workflow
{
    public class functionGetMap : MFFunctionInterface , MFFunctionReferences , MFFunctionPeekConfigurationInterface , MFFunctionCompare
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        private System.Drawing.Bitmap icon;


        #region function elements

        public string DisplayName
        {
            get { return "Get Map"; }
        }

        /// <summary>
        /// Coordinates appear in the summary only when both are non-null. For example, 1 and 2 with
        /// target step T give "Get map for coordinates 1,2 and put into step " followed by
        /// MakeStepName of T.
        /// </summary>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            GetMapConfig Config = GetMapConfig.GetConfig(Workflow.Parameters);
            if (Config.CenterLatitude != null && Config.CenterLongitude != null)
            {
                return "Get map for coordinates " + Config.CenterLatitude.ToString() + "," + Config.CenterLongitude.ToString() + " and put into step " + Utility.MakeStepName(Config.TargetMapStep);
            }
            return "Get map and put into step " + Utility.MakeStepName(Config.TargetMapStep);
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Action; }
        }

        public string UniqueID
        {
            get { return "*MFGETMAP"; }
        }

        public System.Drawing.Bitmap Icon
        {
            get
            {
                // The image is loaded once from the embedded resource and cached. There is no try
                // block here, so a load failure reaches the caller and the icon stays null for the
                // next attempt.
                if (icon == null)
                {
                    System.Reflection.Assembly thisExe;
                    thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                    System.IO.Stream file = thisExe.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GetMap.png");

                    icon = new System.Drawing.Bitmap(file);
                }
                return icon;
            }
        }

        public string Category
        {
            get { return "GPS / Mapping"; }
        }

        public string Description
        {
            get { return "Retrieves a Google Map image."; }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // The license check below is not wrapped in a try, so any exception from the lookup
            // stops Configure.
            GetMapConfig Config = GetMapConfig.GetConfig(Workflow.Parameters);

            // A licensed line gets the current license key stored into its parameters when the key
            // differs. An unlicensed line has the key cleared and saved, then fails with a
            // validation exception before validation or the dialog.
            if (Workflow.DBConnection.LicenseInfo.IsFeatureAvailable(SKUS.GPSTracking))
            {
                // Check and update the customer key.
                if (Config.CustomerKey != Workflow.DBConnection.LicenseInfo.LicenseKey)
                {
                    Config.CustomerKey = Workflow.DBConnection.LicenseInfo.LicenseKey;
                    (Workflow).Parameters = Config.SaveToBytes();
                }
            }
            else
            {
                Config.CustomerKey = null;
                (Workflow).Parameters = Config.SaveToBytes();

                throw new WorkflowValidationException("You are not licensed to use the Get Map function.  Please contact your sales advisor to add Google Maps Integration to your license.", true);
            }

            // Validation confirms each value that is a step reference, and it confirms the target
            // step unconditionally.
            if (Validating == true)
            {
                // The is string test limits the reference check to text values; any other value is
                // left unchecked.
                if (Config.CenterLatitude != null && Config.CenterLatitude is string && Utility.IsStep(Config.CenterLatitude.ToString()) == true)
                {
                    AuthoringUtility.ConfirmStepReference(Config.CenterLatitude.ToString(), Workflow.ParentTask, false);
                }
                if (Config.CenterLongitude != null && Config.CenterLongitude is string && Utility.IsStep(Config.CenterLongitude.ToString()) == true)
                {
                    AuthoringUtility.ConfirmStepReference(Config.CenterLongitude.ToString(), Workflow.ParentTask, false);
                }
                if (Config.MapType != null && Utility.IsStep(Config.MapType) == true)
                {
                    AuthoringUtility.ConfirmStepReference(Config.MapType.ToString(), Workflow.ParentTask, false);
                }
                if (Config.Zoom != null && Utility.IsStep(Config.Zoom) == true)
                {
                    AuthoringUtility.ConfirmStepReference(Config.Zoom.ToString(), Workflow.ParentTask, false);
                }
                AuthoringUtility.ConfirmStepReference(Config.TargetMapStep, Workflow.ParentTask, false);
                // The custom feature text is checked with ConfirmStepReferences as text that may
                // hold embedded references, which is also how GetReferences treats it.
                AuthoringUtility.ConfirmStepReferences(Config.CustomFeatureParameters, Workflow.ParentTask, true);
                return true;
            }

            // Cancel returns false; any other dialog result returns true.
            using (frmGetMapConfigure dlg = new frmGetMapConfigure(Workflow))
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
            // Only StepRenamed changes anything. The parameters are then saved even if no field
            // named the old step.
            GetMapConfig Config = GetMapConfig.GetConfig(Workflow.Parameters);
            if (Change == ChangeType.StepRenamed)
            {
                // Value fields that are step references are rewritten through
                // UpdateStepReferences, while TargetMapStep is replaced only when it exactly
                // matches the old name.
                if (Config.CenterLatitude != null && Config.CenterLatitude is string && Utility.IsStep(Config.CenterLatitude.ToString()) == true)
                {
                    Config.CenterLatitude = AuthoringUtility.UpdateStepReferences(Config.CenterLatitude.ToString(), Source.ToString(), Target.ToString());
                }
                if (Config.CenterLongitude != null && Config.CenterLongitude is string && Utility.IsStep(Config.CenterLongitude.ToString()) == true)
                {
                    Config.CenterLongitude = AuthoringUtility.UpdateStepReferences(Config.CenterLongitude.ToString(), Source.ToString(), Target.ToString());
                }
                if (Config.MapType != null && Utility.IsStep(Config.MapType) == true)
                {
                    Config.MapType = AuthoringUtility.UpdateStepReferences(Config.MapType, Source.ToString(), Target.ToString()); ;
                }
                if (Config.Zoom != null && Utility.IsStep(Config.Zoom) == true)
                {
                    Config.Zoom = AuthoringUtility.UpdateStepReferences(Config.Zoom, Source.ToString(), Target.ToString()); ;
                }
                if (Config.TargetMapStep == Source.ToString())
                {
                    Config.TargetMapStep = Target.ToString();
                }
                // The custom feature text is rewritten whatever its content, since references may
                // sit anywhere in it.
                Config.CustomFeatureParameters = AuthoringUtility.UpdateStepReferences(Config.CustomFeatureParameters, Source.ToString(), Target.ToString());
                // The Google keys take part only when the line does not use the system settings.
                if (Config.UseSystemSettings == false)
                {
                    if (Utility.IsStep(Config.GoogleAPIKey) == true)
                    {
                        Config.GoogleAPIKey = AuthoringUtility.UpdateStepReferences(Config.GoogleAPIKey, Source.ToString(), Target.ToString());
                    }
                    if (Utility.IsStep(Config.GoogleSecretSigningKey) == true)
                    {
                        Config.GoogleSecretSigningKey = AuthoringUtility.UpdateStepReferences(Config.GoogleSecretSigningKey, Source.ToString(), Target.ToString());
                    }
                }
                Workflow.Parameters = Config.SaveToBytes();
            }
        }

        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TaskReferences References)
        {
            GetMapConfig Config = GetMapConfig.GetConfig(Workflow.Parameters);
            if (Config.CenterLatitude != null && Config.CenterLatitude is string && Utility.IsStep(Config.CenterLatitude.ToString()) == true)
            {
                References.AddStep(Config.CenterLatitude.ToString());
            }
            if (Config.CenterLongitude != null && Config.CenterLongitude is string && Utility.IsStep(Config.CenterLongitude.ToString()) == true)
            {
                References.AddStep(Config.CenterLongitude.ToString());
            }
            if (Config.MapType != null && Utility.IsStep(Config.MapType) == true)
            {
                References.AddStep(Config.MapType);
            }
            if (Config.Zoom != null && Utility.IsStep(Config.Zoom) == true)
            {
                References.AddStep(Config.Zoom);
            }
            // The target step is always reported, even when empty. The custom feature text
            // contributes every reference that GetStepReferences finds in it.
            References.AddStep(Config.TargetMapStep);
            string[] Steps = Utility.GetStepReferences(Config.CustomFeatureParameters);
            References.AddSteps(Steps);
            if (Config.UseSystemSettings == false)
            {
                if (Utility.IsStep(Config.GoogleAPIKey))
                {
                    References.AddStep(Config.GoogleAPIKey);
                }
                if (Utility.IsStep(Config.GoogleSecretSigningKey))
                {
                    References.AddStep(Config.GoogleSecretSigningKey);
                }
            }
        }

        public System.Drawing.Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // A new configuration dialog is built for this line and handed to the capture routine.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmGetMapConfigure(Workflow));
        }

        /// <summary>
        /// Two lines match only when all twelve compared fields are equal. The coordinates use
        /// object.Equals, which treats two nulls as equal and compares values of any type; the
        /// other fields use ==. CustomerKey is included, so identical settings saved under
        /// different license keys do not match.
        /// </summary>
        public bool CompareTo(TelleRa.DotNet.Authoring.LibraryWorkflow WorkflowLine1, TelleRa.DotNet.Authoring.LibraryWorkflow WorkflowLine2)
        {
            GetMapConfig Config1 = GetMapConfig.GetConfig(WorkflowLine1.Parameters);
            GetMapConfig Config2 = GetMapConfig.GetConfig(WorkflowLine2.Parameters);

            if (object.Equals(Config1.CenterLatitude, Config2.CenterLatitude) &&
                object.Equals(Config1.CenterLongitude, Config2.CenterLongitude) &&
                (Config1.CustomerKey == Config2.CustomerKey) &&
                (Config1.CustomFeatureParameters == Config2.CustomFeatureParameters) &&
                (Config1.GoogleAPIKey == Config2.GoogleAPIKey) &&
                (Config1.GoogleSecretSigningKey == Config2.GoogleSecretSigningKey) &&
                (Config1.MapType == Config2.MapType) &&
                (Config1.SizeHeight == Config2.SizeHeight) &&
                (Config1.SizeWidth == Config2.SizeWidth) &&
                (Config1.TargetMapStep == Config2.TargetMapStep) &&
                (Config1.UseSystemSettings == Config2.UseSystemSettings) &&
                (Config1.Zoom == Config2.Zoom))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
