/*
 * Describes, validates and configures a workflow line that moves one step's data into another step
 * by encrypting, decrypting, SHA256 signing, or Base64 encoding or decoding it. The operation byte
 * in EncryptionConfig selects among these. Each member decodes Parameters through
 * EncryptionConfig.GetConfig and works from the source step, target step, operation and optional
 * key held there. Configure either checks that the named steps exist and that their input types
 * suit the operation, or opens the dialog. AutoCorrect carries step renames into all three names,
 * GetReferences reports them, and Execute throws NotSupportedException.
 */
using System;
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionEncryption : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon, filled on first read of Icon and left null if the load fails, so later
        /// reads retry.
        /// </summary>
        Bitmap icon = null;

        #region MFFunctionInterface Members

        public string DisplayName
        {
            get { return "Encrypt/Decrypt"; }
        }

        /// <summary>
        /// Gets a description of this workflow line configuration for use when configuring the workflow in the visual designer.
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            EncryptionConfig config = EncryptionConfig.GetConfig(Workflow.Parameters);

            string result;

            // Encrypt and Decrypt share one sentence that differs only in the verb; the other
            // three operations each get their own sentence, and an operation byte matching none of
            // them yields the fixed unsupported text rather than an exception.
            if (config.EncryptionOperation == (byte)EncryptOperation.Encrypt || config.EncryptionOperation == (byte)EncryptOperation.Decrypt)
                result = (config.EncryptionOperation == (byte)EncryptOperation.Encrypt ? "Encrypt" : "Decrypt") + " the data in " + 
                                    Utility.MakeStepName(config.SourceStepName) + " and put into " + Utility.MakeStepName(config.TargetStepName);
            else if (config.EncryptionOperation == (byte)EncryptOperation.Signature)
                result = "Create SHA256 signature for the data in " + Utility.MakeStepName(config.SourceStepName) + 
                                 " and put into " + Utility.MakeStepName(config.TargetStepName);
            else if (config.EncryptionOperation == (byte)EncryptOperation.EncodeBase64)
                result = "Encode the data in " + Utility.MakeStepName(config.SourceStepName) + 
                                 " to a Base64 string and put it into " + Utility.MakeStepName(config.TargetStepName);
            else if (config.EncryptionOperation == (byte)EncryptOperation.DecodeBase64)
                result = "Decode the Base64 string in " + Utility.MakeStepName(config.SourceStepName) + 
                                 " and put the data into " + Utility.MakeStepName(config.TargetStepName);
            else
                result = "Unsupported Encrypt/Decrypt operation";

            return result;
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        #endregion
        #region MFParserInformationInterface Members

        public string UniqueID
        {
            get { return "*ENC"; }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Any failure to read or decode the embedded image is swallowed, and null is
                    // returned.
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.Encryption.png"));
                }
                catch
                {
                }
                return icon;
            }
        }

        public string Category
        {
            get { return "Advanced"; }
        }

        public string Description
        {
            get
            {
                return "Encrypts or decrypts step data.";
            }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }
        
        #endregion
        #region MFConfigurableInterface Members

        /// <summary>
        /// Validation either returns true or throws an exception for the first failed check; step
        /// existence is checked before any type check, so the LibrarySteps indexer below is only
        /// used with names that already passed HasStepName.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            EncryptionConfig config = EncryptionConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                // Confirm the source and target steps
                string[] OperationNames = new string[] { "decrypt", "encrypt", "sign", "encode", "decode" };
                // Both message tables are indexed directly by the operation byte, so their order
                // has to line up with the EncryptOperation values the messages are written for.
                string[] TargetNames = new string[] { "decrypted data", "encrypted data", "signature", "Base64 string", "decoded data" };

                if (!Workflow.ParentTask.LibrarySteps.HasStepName(config.SourceStepName))
                    throw new Exception("Cannot " + OperationNames[config.EncryptionOperation] + " data in step \"" + config.SourceStepName +
                                                        "\" because the step no longer exists.");
                if (!Workflow.ParentTask.LibrarySteps.HasStepName(config.TargetStepName))
                    throw new Exception("Cannot put " + TargetNames[config.EncryptionOperation] + " into step \"" + config.TargetStepName +
                                                        "\" because the step no longer exists.");

                // Look for a StepData key
                if ((config.EncryptionOperation < (byte)EncryptOperation.Signature) && Utility.IsStep(config.EncryptionKey))
                    if (!Workflow.ParentTask.LibrarySteps.HasStepName(Utility.ConvertStepName(config.EncryptionKey)))
                        throw new Exception("Cannot " + OperationNames[config.EncryptionOperation] + " data using key in step \"" + Utility.ConvertStepName(config.EncryptionKey) +
                                                            "\" because the step no longer exists.");

                // Confirm the data types

                if (config.EncryptionOperation == (byte)EncryptOperation.Encrypt)
                {
                    // For encryption, the target step must accept Any, Unspecified or String
                    // input; any other type throws.
                    ResultType InputType = Workflow.ParentTask.LibrarySteps[config.TargetStepName].InputType;
                    switch (InputType)
                    {
                        case ResultType.Any:
                        case ResultType.Unspecified:
                        case ResultType.String:
                            break;
                        default:
                            throw new Exception("Cannot put encrypted data into step \"" + config.TargetStepName + "\" because it is not a valid input type.");
                    }
                }
                else if (config.EncryptionOperation == (byte)EncryptOperation.Decrypt)
                {
                    // Decryption applies the same three allowed types to the source step instead
                    // of the target.
                    ResultType InputType = Workflow.ParentTask.LibrarySteps[config.SourceStepName].InputType;
                    switch (InputType)
                    {
                        case ResultType.Any:
                        case ResultType.Unspecified:
                        case ResultType.String:
                            break;
                        default:
                            throw new Exception("Cannot decrypt data in step \"" + config.SourceStepName + "\" because it is not a valid input type.");
                    }
                }
                else if (config.EncryptionOperation == (byte)EncryptOperation.Signature)
                {
                    // Signing accepts a source of any of the listed scalar types, but the target
                    // must be exactly String; Any and Unspecified targets are refused here, unlike
                    // the encrypt target check.
                    ResultType SourceInputType = Workflow.ParentTask.LibrarySteps[config.SourceStepName].InputType;
                    switch (SourceInputType)
                    {
                        case ResultType.Any:
                        case ResultType.Unspecified:
                        case ResultType.String:
                        case ResultType.Integer:
                        case ResultType.Double:
                        case ResultType.Date:
                        case ResultType.DateTime:
                        case ResultType.Boolean:
                            break;
                        default:
                            throw new Exception("Cannot sign data in step \"" + config.SourceStepName + "\" because it is not a valid input type.");
                    }
                    if (Workflow.ParentTask.LibrarySteps[config.TargetStepName].InputType != ResultType.String)
                        throw new Exception("The SHA256 signature cannot be generated because the target step is not valid string type.");
                }
                else if (config.EncryptionOperation == (byte)EncryptOperation.EncodeBase64)
                {
                    // Base64 encoding follows the same rules as signing: a source of a listed
                    // scalar type and a target that is exactly String.
                    ResultType SourceInputType = Workflow.ParentTask.LibrarySteps[config.SourceStepName].InputType;
                    switch (SourceInputType)
                    {
                        case ResultType.Any:
                        case ResultType.Unspecified:
                        case ResultType.String:
                        case ResultType.Integer:
                        case ResultType.Double:
                        case ResultType.Date:
                        case ResultType.DateTime:
                        case ResultType.Boolean:
                            break;
                        default:
                            throw new Exception("Cannot encode data in step \"" + config.SourceStepName + "\" to Base64 because it is not a valid input type.");
                    }
                    if (Workflow.ParentTask.LibrarySteps[config.TargetStepName].InputType != ResultType.String)
                        throw new Exception("A Base64 encoded string cannot be generated because the target step is not valid string type.");
                }
                else if (config.EncryptionOperation == (byte)EncryptOperation.DecodeBase64)
                {
                    // Decoding reverses those rules: the source must be exactly String, and the
                    // target may be any of the listed scalar types.
                    ResultType SourceInputType = Workflow.ParentTask.LibrarySteps[config.SourceStepName].InputType;
                    if (SourceInputType != ResultType.String)
                        throw new Exception("Data cannot be decoded from Base64 because the step \"" + config.SourceStepName + "\" is not a string type.");
                    ResultType TargetInputType = Workflow.ParentTask.LibrarySteps[config.TargetStepName].InputType;
                    switch (TargetInputType)
                    {
                        case ResultType.Any:
                        case ResultType.Unspecified:
                        case ResultType.String:
                        case ResultType.Integer:
                        case ResultType.Double:
                        case ResultType.Date:
                        case ResultType.DateTime:
                        case ResultType.Boolean:
                            break;
                        default:
                            throw new Exception("Cannot decode data from Base64 because the step \"" + config.TargetStepName + "\" is not a valid output type for the decoded data.");
                    }
                }

                // An operation matching none of the branches above skips the type checks, so it
                // passes validation once the step existence checks hold.
                return true;
            }
            else
            {
                // The using statement disposes the dialog on both return paths; only Cancel
                // returns false.
                using (frmEncryptionConfigure dlgConfig = new frmEncryptionConfigure(Workflow))
                    if (dlgConfig.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                        return false;
                return true;
            }
        }
        #endregion
        #region MFUpgradeInterface Members

        /// <summary>
        /// Only StepRenamed changes anything, and in that case Parameters is re-saved even when no
        /// name matched; each of the three names is compared to the old name by exact string
        /// equality and replaced independently, so a line whose source and target are the same step
        /// has both updated.
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            EncryptionConfig config = EncryptionConfig.GetConfig(Workflow.Parameters);

            switch (Change)
            {
                case ChangeType.StepRenamed:
                    if (config.SourceStepName == Source.ToString())
                        config.SourceStepName = Target.ToString();
                    if (config.TargetStepName == Source.ToString())
                        config.TargetStepName = Target.ToString();
                    // The key is rebuilt in the {S:name} form around the new name, but only when
                    // it is a step reference whose converted name equals the old step name.
                    if (Utility.IsStep(config.EncryptionKey) && (Utility.ConvertStepName(config.EncryptionKey) == Source.ToString()))
                        config.EncryptionKey = "{S:" + Target.ToString() + "}";
                    Workflow.Parameters = config.SaveToBytes();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region MFFunctionReferences Members

        /// <summary>
        /// The source and target steps are always added, while the key's step is added only when
        /// the key is a step reference.
        /// </summary>
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            EncryptionConfig config = EncryptionConfig.GetConfig(Workflow.Parameters);
            References.AddStep(config.SourceStepName);
            References.AddStep(config.TargetStepName);
            if (Utility.IsStep(config.EncryptionKey))
                References.AddStep(Utility.ConvertStepName(config.EncryptionKey));
        }

        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            // A fresh configuration dialog is built for this line and handed to the capture
            // helper, whose bitmap is returned.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmEncryptionConfigure(Workflow));
        }
        #endregion
    }
}
