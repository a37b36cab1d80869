/*
 * Describes the Change Photo workflow function, which resizes a photo held in a step, stamps text
 * on it, or both. Each member that needs settings rebuilds a ChangePhotoConfig from
 * Workflow.Parameters. GetConfigSummary turns the config into display text, and Configure either
 * validates it or opens the configuration dialog. AutoCorrect rewrites step names after a rename
 * and stores the result back into Workflow.Parameters, and GetReferences reports the steps the
 * function depends on. Execute is not supported by this class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;

using TelleRa.Communication;
using TelleRa.Database;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Data;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Licensing;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionChangePhoto : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon; it stays null until the resource loads successfully.
        /// </summary>
        private Bitmap icon;

        public System.String DisplayName
        {
            get
            {
                return "Change Photo";
            }
        }

        public System.String GetConfigSummary(LibraryWorkflow Workflow)
        {
            ChangePhotoConfig config = ChangePhotoConfig.GetConfig(Workflow.Parameters);

            // A size with no tag gives the resize-only text, so a 640x480 size on step Photo
            // yields "Resize the photo in {S:Photo} to 640x480". Every other case falls to the
            // tagging text, including an empty size with an empty tag, which reads "Tag the photo
            // in {S:Photo} with the text """.
            if (config.PhotoSize != Size.Empty && config.TagString.Length == 0)
            {
                return "Resize the photo in {S:" + config.PictureStep + "} to " + config.PhotoSize.Width + "x" + config.PhotoSize.Height;
            }
            else
            {
                // If tagging the photo is "[NOW]", then it's the current date/time
                return (config.PhotoSize != Size.Empty ? "Resize and tag" : "Tag") + " the photo in {S:" + config.PictureStep + "} with " + (config.TagString == "[NOW]" ? "the current date/time" : "the text \"" + config.TagString + "\"");
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.ProcessStep;
            }
        }

        public System.String UniqueID
        {
            get
            {
                return "MF_TAGPHOTO";
            }
        }

        // Leave this code as-is.  It pulls the image from a resource
        public Bitmap Icon
        {
            // The bitmap is built on the first successful get and reused afterwards. A missing or
            // unreadable resource is swallowed and null is returned, and the next get tries again.
            get
            {
                try
                {
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ChangePhoto.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public System.String Category
        {
            get
            {
                return "Advanced";
            }
        }

        public System.String Description
        {
            get
            {
                return "Resizes and/or annotates a photo with text.";
            }
        }

        public System.String Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            ChangePhotoConfig config = ChangePhotoConfig.GetConfig(Workflow.Parameters);

            // Validation runs in a fixed order: the picture step reference is confirmed, then any
            // step references in the tag text, and only then the licence for the Advanced Workflow
            // Pack. The first failure throws, and later checks are skipped.
            if (Validating)
            {
                AuthoringUtility.ConfirmStepReference(config.PictureStep, Workflow.ParentTask, false);

                if (config.TagString != null && config.TagString.Length > 0)
                {
                    // The tag string can be a step name also
                    AuthoringUtility.ConfirmStepReferences(config.TagString, Workflow.ParentTask, true);
                }

                if (!Workflow.DBConnection.LicenseInfo.IsFeatureAvailable(SKUS.AdvancedWorkflowPack))
                {
                    throw new WorkflowValidationException("The Change Photo workflow cannot be used because you're not licensed for the Advanced Workflow Pack.", false);
                }

                return true;
            }

            // Only Cancel returns false; OK or any other dialog result counts as configured. The
            // using block disposes the dialog before the method returns.
            using (frmTagPhotoConfigure tagPhotoDialog = new frmTagPhotoConfigure(Workflow))
            {
                if (tagPhotoDialog.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            ChangePhotoConfig config = ChangePhotoConfig.GetConfig(Workflow.Parameters);

            // Only step renames are handled. The picture step is replaced only on an exact name
            // match, while step references inside the tag text are rewritten by AuthoringUtility.
            // The parameters are then saved even if neither value changed.
            if (Change == ChangeType.StepRenamed)
            {
                if (config.PictureStep == Source.ToString())
                {
                    config.PictureStep = Target.ToString();
                }

                config.TagString = AuthoringUtility.UpdateStepReferences(config.TagString, Source.ToString(), Target.ToString());

                Workflow.Parameters = config.SaveToBytes();
            }
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            // Reports the picture step, plus each step reference found in the tag text when that
            // text is non-empty.
            ChangePhotoConfig config = ChangePhotoConfig.GetConfig(Workflow.Parameters);

            References.AddStep(config.PictureStep);

            if (config.TagString.Length > 0)
            {
                References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(config.TagString));
            }
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmTagPhotoConfigure(Workflow));
        }
    }
}
