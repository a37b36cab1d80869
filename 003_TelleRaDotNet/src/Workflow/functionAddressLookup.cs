/*
 * Describes the address-lookup workflow function to the authoring side. It summarizes, validates,
 * edits, renames and compares a configuration that AddressLookupConfig decodes from the workflow
 * line's Parameters bytes. Each method decodes a fresh config, and a method that changes it must
 * write SaveToBytes back into Workflow.Parameters, or the change is lost. Execute always throws
 * NotSupportedException, so the class serves design time only. Configure makes both the dialog and
 * validation depend on the GPS tracking license, and it stamps the current license key into the
 * config.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Licensing;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public class functionAddressLookup : TelleRa.DotNet.Workflow.MFFunctionInterface, TelleRa.DotNet.Workflow.MFFunctionReferences, TelleRa.DotNet.Workflow.MFFunctionPeekConfigurationInterface, TelleRa.DotNet.Workflow.MFFunctionCompare
    {
        /// <summary>
        /// Icon cache, filled on the first Icon read and reused after that.
        /// </summary>
        Bitmap icon = null;

        #region MFFunctionInterface Members

        public WorkflowOperation Execute(TelleRa.DotNet.Workflow.WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        public string DisplayName
        {
            get
            {
                return "Address Lookup";
            }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            AddressLookupConfig Config=AddressLookupConfig.GetConfig(Workflow.Parameters);
            // The wording depends on direction. For AddressToCoordinates the address step is the
            // input and the two coordinate steps are the outputs; any other LookupType value takes
            // the second branch, where the roles are reversed.
            if (Config.LookupType == AddressLookupConfig.enLookupType.AddressToCoordinates)
                return "Lookup coordinates for address in step {S:" + Config.AddressStep + "} and put them into {S:" + Config.LatitudeStep + "},{S:" + Config.LongitudeStep + "}";
            else
                return "Lookup address for coordinates in {S:" + Config.LatitudeStep + "},{S:" + Config.LongitudeStep + "} and put it into {S:" + Config.AddressStep + "}"; 
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.AfterStepValueChange;
            }
        }

        public string UniqueID
        {
            get
            {
                return "99E8A9F5-6A3E-4f33-B68B-07EC064F3985";
            }
        }

        public Bitmap Icon
        {
            get
            {
                // This loader has no try/catch, unlike the Icon getters of the other functions
                // shown, so a missing or unreadable resource throws out of the getter instead of
                // returning null.
                if (icon == null)
                    icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GPS Lookup.png"));
                return icon;
            }
        }

        public string Category
        {
            get
            {
                return "GPS / Mapping";
            }
        }

        public string Description
        {
            get
            {
                return "Allows the lookup of coordinates from an address or vice/versa.";
            }
        }

        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            AddressLookupConfig Config=AddressLookupConfig.GetConfig(Workflow.Parameters);
            // The license check runs before the Validating branch, so validation and the dialog
            // both fail when the GPS tracking feature is not licensed.
            if (Workflow.DBConnection.LicenseInfo.IsFeatureAvailable(SKUS.GPSTracking) == true)
            {
                // Parameters are rewritten only when the stored key differs from the current
                // license key, so a line that already carries the key stays byte-for-byte the
                // same.
                if (Config.CustomerKey != Workflow.DBConnection.LicenseInfo.LicenseKey)
                {
                    Config.CustomerKey = Workflow.DBConnection.LicenseInfo.LicenseKey;
                    Workflow.Parameters = Config.SaveToBytes();
                }
            }
            else
            {
                // The key is cleared and saved before the throw, so the workflow line's parameters
                // change even though the call ends in an exception.
                Config.CustomerKey = null;
                Workflow.Parameters = Config.SaveToBytes();
                throw new WorkflowValidationException("You are not licensed to use the Address Lookup function.  Please contact your sales advisor to add the Advanced GPS Pack to your license.", true);
            }
            // Validation passes each of the three step names to ConfirmStepReference against the
            // parent task, whichever lookup direction is configured.
            if (Validating == true) 
            {
                AuthoringUtility.ConfirmStepReference(Config.AddressStep, Workflow.ParentTask, false);
                AuthoringUtility.ConfirmStepReference(Config.LatitudeStep, Workflow.ParentTask, false);
                AuthoringUtility.ConfirmStepReference(Config.LongitudeStep, Workflow.ParentTask, false);
                return true;
            }

            // Cancel returns false and any other dialog result counts as accepted; the using block
            // disposes the form on exit.
            using (frmAddressLookup f = new frmAddressLookup(Workflow))
            {
                if (f.ShowDialog() == DialogResult.Cancel)
                    return false;
            }

            return true;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            AddressLookupConfig Config=AddressLookupConfig.GetConfig(Workflow.Parameters);
   
            // Only StepRenamed is handled, and every other change type leaves the parameters
            // untouched. A step field is rewritten only when it equals the old name exactly, so
            // Replace swaps the whole value; for example, "Addr" renamed to "Street" gives
            // "Street".
            if (Change == ChangeType.StepRenamed)
            {
                if (Config.AddressStep == Source.ToString())
                    Config.AddressStep = Config.AddressStep.Replace(Source.ToString(), Target.ToString());
                if (Config.LatitudeStep == Source.ToString())
                    Config.LatitudeStep = Config.LatitudeStep.Replace(Source.ToString(), Target.ToString());
                if (Config.LongitudeStep == Source.ToString())
                    Config.LongitudeStep = Config.LongitudeStep.Replace(Source.ToString(), Target.ToString());
                // The Google key fields are followed only when the config does not use system
                // settings and the field holds a step reference rather than a literal value.
                if (Config.UseSystemSettings == false)
                {
                    if (Utility.IsStep(Config.GoogleAPIKey))
                        Config.GoogleAPIKey = AuthoringUtility.UpdateStepReferences(Config.GoogleAPIKey, Source.ToString(), Target.ToString());
                    if (Utility.IsStep(Config.GoogleSecretSigningKey))
                        Config.GoogleSecretSigningKey = AuthoringUtility.UpdateStepReferences(Config.GoogleSecretSigningKey, Source.ToString(), Target.ToString());
                }
                Workflow.Parameters = Config.SaveToBytes();
            }
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            // Reference gathering mirrors AutoCorrect. It always adds the three step fields, and
            // adds the Google key fields only when they are step references under custom settings.
            AddressLookupConfig Config=AddressLookupConfig.GetConfig(Workflow.Parameters);
            References.AddStep(Config.AddressStep);
            References.AddStep(Config.LatitudeStep);
            References.AddStep(Config.LongitudeStep);
            if (Config.UseSystemSettings == false)
            {
                if (Utility.IsStep(Config.GoogleAPIKey))
                    References.AddStep(Config.GoogleAPIKey);
                if (Utility.IsStep(Config.GoogleSecretSigningKey))
                    References.AddStep(Config.GoogleSecretSigningKey);
            }
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmAddressLookup(Workflow));
        }

        #region MFFunctionCompare Members

        /// <summary>
        /// Two lines match when the direction, the three step names, the auto-correct flag and the
        /// customer key are all equal. UseSystemSettings and the Google key fields play no part in
        /// the match.
        /// </summary>
        public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
        {
            AddressLookupConfig ConfigL1=AddressLookupConfig.GetConfig(WorkflowLine1.Parameters);
            AddressLookupConfig ConfigL2=AddressLookupConfig.GetConfig(WorkflowLine2.Parameters);
            if (ConfigL1.LookupType != ConfigL2.LookupType) return false;
            if (ConfigL1.LatitudeStep != ConfigL2.LatitudeStep) return false;
            if (ConfigL1.LongitudeStep != ConfigL2.LongitudeStep) return false;
            if (ConfigL1.AddressStep != ConfigL2.AddressStep) return false;
            if (ConfigL1.AutoCorrectAddress != ConfigL2.AutoCorrectAddress) return false;
            if (ConfigL1.CustomerKey != ConfigL2.CustomerKey) return false;
            return true;
        }

        #endregion
        #endregion
        }
}
