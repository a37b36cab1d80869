using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Drawing;

using TelleRa.DotNet;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Struct;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;
using TelleRa.Workflow;

using MicroObject__KO;

namespace TelleRa.DotNet.Workflow
{
    public class functionSetStepValue : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {

        #region "MFFunction Interface"

        private Bitmap icon = null;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // This line will just not be compiled into the built in, so we are not required to implement the execute.  
            // This tells the identifier to keep and not dynamically load this method at runtime.
#if(__SHARED_WORKFLOW_CODE)
            return TelleRa.DotNet.Workflow.Built_In_Functions.functionSetStepValue.Execute(ExecutionInfo);
#else
            throw new NotSupportedException();
#endif
        }

        public string DisplayName
        {
            get
            {
                return "Set Step Value";
            }
        }

        /// <summary>
        /// Used for listing a delimiter.
        /// </summary>
        /// <returns>
        /// If this is a space, return "(space)"
        /// If this is a carriage return and line feed (vbCrLf), return (CRLF)
        /// Etc... CR is (CR), tab is (tab), LF is (LF), FF is (FF)
        /// </returns>
        private string GetDelimiterText(string Delimiter)
        {
            if (Delimiter == " ")
            {
                return "(space)";
            }
            else
            {
                return Delimiter.Replace("\r\n", "(CRLF)").Replace("\r", "(CR)").Replace("\t", "(tab)").Replace("\n", "(LF)").Replace("\f", "(FF)");
            }
        }


        /// <summary>
        ///     This method will return a text summary of the Function
        /// </summary>
        /// <param name="Workflow">The workflow holding the configuration data</param>
        /// <returns>A text summary of the Function</returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            SetStepValueConfig Config = SetStepValueConfig.GetConfig(Workflow.Parameters);
            switch (Config.Option)
            {
                case TelleRa.Workflow.SetStepValueTypes.ValueOption.DesignatedValue:
                case TelleRa.Workflow.SetStepValueTypes.ValueOption.User:
                    return "Set " + Utility.MakeStepName(Config.TargetStep) + " to" + (Config.SourceValue.Length == 0 ? " blank" : ": " + Config.SourceValue);
                case TelleRa.Workflow.SetStepValueTypes.ValueOption.ParsedStep:
                case TelleRa.Workflow.SetStepValueTypes.ValueOption.Step:
                    switch (Config.ParseOption)
                    {
                        case SetStepValueTypes.ParseOption.CopyValue:
                        case SetStepValueTypes.ParseOption.Normal:
                            return "Copy the value from " + Utility.MakeStepName(Config.SourceValue) + " into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.GetLeft:
                        case SetStepValueTypes.ParseOption.Length:
                        case SetStepValueTypes.ParseOption.Characters:
                            return "Return the left " + Config.ParseLength + " characters in " + Utility.MakeStepName(Config.SourceValue) + " and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.GetRight:
                            return "Return the right " + Config.ParseLength + " characters in " + Utility.MakeStepName(Config.SourceValue) + " and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.GetMiddle:
                        case SetStepValueTypes.ParseOption.Middle:
                            return "Return text starting at character " + Config.ParseStart + ", length " + Config.ParseLength + " and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.BetweenString:
                        case SetStepValueTypes.ParseOption.Found:
                            if (Config.StartDelimiter.Length == 0 && Config.EndDelimiter.Length > 0)
                            {
                                return "Return the text before the value \"" + GetDelimiterText(Config.EndDelimiter) + "\" into " + Utility.MakeStepName(Config.TargetStep);
                            }
                            else if (Config.StartDelimiter.Length > 0 && Config.EndDelimiter.Length == 0)
                            {
                                return "Return the text after the value \"" + GetDelimiterText(Config.StartDelimiter) + "\" into " + Utility.MakeStepName(Config.TargetStep);
                            }
                            else if (Config.StartDelimiter.Length == 0 && Config.EndDelimiter.Length == 0)
                            {
                                return "Return blank into " + Utility.MakeStepName(Config.TargetStep);
                            }
                            else
                            {
                                return "Return the text between the values \"" + GetDelimiterText(Config.StartDelimiter) + "\" and \"" + GetDelimiterText(Config.EndDelimiter) + "\" into " + Utility.MakeStepName(Config.TargetStep);
                            }
                        case SetStepValueTypes.ParseOption.ReturnItem:
                        case SetStepValueTypes.ParseOption.Delimited:
                            if (Workflow.ParentTask != null && Workflow.ParentTask.LibrarySteps.HasStepName(Config.TargetStep) && Workflow.ParentTask.LibrarySteps[Config.TargetStep].InputType == ResultType.MultiValueGrid)
                            {
                                return "Return all elements delimited with \"" + GetDelimiterText(Config.ParseDelimiter) + "\" into grid step " + Utility.MakeStepName(Config.TargetStep);
                            }
                            else
                            {
                                return "Return element " + Config.ParseElement + " from \"" + Config.ParseDelimiter.Replace("\r\n", "(CRLF)").Replace("\r", "(CR)").Replace("\t", "(tab)").Replace("\n", "(LF)").Replace("\f", "(FF)") + "\" delimited text and put into " + Utility.MakeStepName(Config.TargetStep);
                            }
                        case SetStepValueTypes.ParseOption.ReplaceText:
                        case SetStepValueTypes.ParseOption.Replace:
                            return "Replace all occurrences of \"" + GetDelimiterText(Config.Replace) + "\" with \"" + GetDelimiterText(Config.ReplaceWith) + "\" in " + Utility.MakeStepName(Config.SourceValue) + " and put result into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.FormatValue:
                            return "Copy the formatted value from " + Utility.MakeStepName(Config.SourceValue) + " into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.TrimString:
                            return "Trim the text in " + Utility.MakeStepName(Config.SourceValue) + (Config.TargetStep != Config.SourceValue ? " into " + Utility.MakeStepName(Config.TargetStep) : "");
                        case SetStepValueTypes.ParseOption.ToUpperCase:
                            return "Convert the text in " + Utility.MakeStepName(Config.SourceValue) + " to all UPPERCASE and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.ToLowerCase:
                            return "Convert the text in " + Utility.MakeStepName(Config.SourceValue) + " to all lowercase and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.GetLength:
                            return "Get length of the text in " + Utility.MakeStepName(Config.SourceValue) + " and put into " + Utility.MakeStepName(Config.TargetStep);
                        case SetStepValueTypes.ParseOption.GetSize:
                            return "Get size of the value in " + Utility.MakeStepName(Config.SourceValue) + " and put into " + Utility.MakeStepName(Config.TargetStep);
                        default:
                            return "Parse the value from " + Utility.MakeStepName(Config.SourceValue) + " into " + Utility.MakeStepName(Config.TargetStep);
                    }
                case SetStepValueTypes.ValueOption.DeviceVariable:
                case SetStepValueTypes.ValueOption.PredefinedValue:
                    return "Set " + Utility.MakeStepName(Config.TargetStep) + " to " + EnumDescription<SetStepValueTypes.PredefinedValue>.GetDisplayName(Config.PredefinedValue);
                default:
                    return "";
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.OnKnockoutChange | WorkflowEventType.OnContainerActionIconClick;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*SSV";
            }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if ((icon == null))
                    {
                        icon = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Built_In_Functions.Icons.SetStepValue.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public string Category
        {
            get
            {
                return "General";
            }
        }

        public string Description
        {
            get
            {
                return "Sets the value of a step";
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
            if (Validating)
            {
                SetStepValueConfig Config = SetStepValueConfig.GetConfig(Workflow.Parameters);
                if (Config.TargetStep == null || Config.TargetStep.Length == 0)
                {
                    throw new WorkflowValidationException("The target step must be specified.");
                }

                AuthoringUtility.ConfirmStepReference(Config.TargetStep, Workflow.ParentTask, false);

                // if parse, confirm start, end and replace/replacewith steps
                if (Config.Option == SetStepValueTypes.ValueOption.ParsedStep || Config.Option == SetStepValueTypes.ValueOption.Step)
                {
                    AuthoringUtility.ConfirmStepReference(Config.SourceValue, Workflow.ParentTask, false);

                    switch (Config.ParseOption)
                    {
                        case SetStepValueTypes.ParseOption.GetLeft:
                        case SetStepValueTypes.ParseOption.Length:
                        case SetStepValueTypes.ParseOption.Characters:
                        case SetStepValueTypes.ParseOption.GetRight:
                            if (Config.ParseLength == null || Config.ParseLength.Length == 0)
                            {
                                throw new WorkflowValidationException("The parsing option is missing the length to copy.");
                            }
                            else
                            {
                                AuthoringUtility.ConfirmStepReferences(Config.ParseLength, Workflow.ParentTask, true);
                            }
                            break;
                        case SetStepValueTypes.ParseOption.GetMiddle:
                        case SetStepValueTypes.ParseOption.Middle:
                            if (string.IsNullOrEmpty(Config.ParseStart))
                            {
                                throw new WorkflowValidationException("The parsing option to get characters from the middle is missing the starting character.");
                            }
                            if (string.IsNullOrEmpty(Config.ParseLength))
                            {
                                throw new WorkflowValidationException("The parsing option to get characters from the middle is missing the length.");
                            }
                            AuthoringUtility.ConfirmStepReferences(Config.ParseStart, Workflow.ParentTask, true);
                            AuthoringUtility.ConfirmStepReferences(Config.ParseLength, Workflow.ParentTask, true);
                            break;
                        case SetStepValueTypes.ParseOption.ReplaceText:
                        case SetStepValueTypes.ParseOption.Replace:
                            if (string.IsNullOrEmpty(Config.Replace))
                            {
                                throw new WorkflowValidationException("The parsing option to replace has nothing configured to replace.");
                            }
                            AuthoringUtility.ConfirmStepReferences(Config.Replace, Workflow.ParentTask, true);
                            AuthoringUtility.ConfirmStepReferences(Config.ReplaceWith, Workflow.ParentTask, true);
                            break;
                        case SetStepValueTypes.ParseOption.ReturnItem:
                        case SetStepValueTypes.ParseOption.Delimited:
                            if (Config.ParseElement == null || Config.ParseElement.Length == 0)
                            {
                                throw new WorkflowValidationException("The parsing option to extract an element from delimited text is missing the element to extract.");
                            }
                            else
                            {
                                AuthoringUtility.ConfirmStepReferences(Config.ParseElement, Workflow.ParentTask, true);
                            }
                            break;
                        case SetStepValueTypes.ParseOption.BetweenString:
                        case SetStepValueTypes.ParseOption.Found:
                            if (Config.StartDelimiter.Length == 0 && Config.EndDelimiter.Length == 0)
                            {
                                // They didn't specify anything. This will always be blank.
                                throw new WorkflowValidationException("The parsing option to extract text has no start and end delimiters so blank will always be returned.  Please set one or both delimiters.");
                            }
                            AuthoringUtility.ConfirmStepReferences(Config.StartDelimiter, Workflow.ParentTask, true);
                            AuthoringUtility.ConfirmStepReferences(Config.EndDelimiter, Workflow.ParentTask, true);
                            break;
                    }    // finish switch
                }
                else if (Config.Option == SetStepValueTypes.ValueOption.DesignatedValue || Config.Option == SetStepValueTypes.ValueOption.User)
                {
                    AuthoringUtility.ConfirmStepReferences(Config.SourceValue, Workflow.ParentTask, true);
                }

                return true;
            }
            else
            {
                using (var F = new frmSetStepValue(Workflow))
                {
                    // show the dialog...
                    DialogResult R = F.ShowDialog();
                    if (R == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if (Change == ChangeType.StepRenamed)
            {
                SetStepValueConfig Config = SetStepValueConfig.GetConfig(Workflow.Parameters);

                if (Config.TargetStep == Source.ToString())
                {
                    Config.TargetStep = Target.ToString();
                }

                if (Config.Option == SetStepValueTypes.ValueOption.ParsedStep || Config.Option == SetStepValueTypes.ValueOption.Step)
                {
                    if (Config.SourceValue == Source.ToString())
                    {
                        Config.SourceValue = Target.ToString();
                    }

                    if (Utility.IsStep(Config.ParseStart) && Utility.ConvertStepName(Config.ParseStart) == Source.ToString())
                    {
                        Config.ParseStart = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.ParseLength) && Utility.ConvertStepName(Config.ParseLength) == Source.ToString())
                    {
                        Config.ParseLength = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.ParseDelimiter) && Utility.ConvertStepName(Config.ParseDelimiter) == Source.ToString())
                    {
                        Config.ParseDelimiter = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.ParseElement) && Utility.ConvertStepName(Config.ParseElement) == Source.ToString())
                    {
                        Config.ParseElement = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.StartDelimiter) && Utility.ConvertStepName(Config.StartDelimiter) == Source.ToString())
                    {
                        Config.StartDelimiter = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.EndDelimiter) && Utility.ConvertStepName(Config.EndDelimiter) == Source.ToString())
                    {
                        Config.EndDelimiter = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.Replace) && Utility.ConvertStepName(Config.Replace) == Source.ToString())
                    {
                        Config.Replace = "{S:" + Target.ToString() + "}";
                    }

                    if (Utility.IsStep(Config.ReplaceWith) && Utility.ConvertStepName(Config.ReplaceWith) == Source.ToString())
                    {
                        Config.ReplaceWith = "{S:" + Target.ToString() + "}";
                    }
                }
                else if (Config.Option == SetStepValueTypes.ValueOption.DesignatedValue || Config.Option == SetStepValueTypes.ValueOption.User)
                {
                    // Have to do this because there could be multiple variables in this value.
                    Config.SourceValue = Config.SourceValue.Replace("{S:" + Source.ToString() + "}", "{S:" + Target.ToString() + "}");
                }

                Workflow.Parameters = Config.SaveToBytes();
            }
            else if (Change == ChangeType.UpgradeParameters)
            {
                // Re-save the parameters in the current format.
                SetStepValueConfig Config = SetStepValueConfig.GetConfig(Workflow.Parameters);
                Workflow.Parameters = Config.SaveToBytes();
            }
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            SetStepValueConfig Config = SetStepValueConfig.GetConfig(Workflow.Parameters);
            
            // target are steps this workflow sets the value of
            // and source are the location where it is getting value from
            References.AddStep(Config.TargetStep);

            // if source is designated value, the value of the step could infact have steps in it
            // Provided value as well, so need to get those references
            if (Config.Option == SetStepValueTypes.ValueOption.DesignatedValue || Config.Option == SetStepValueTypes.ValueOption.User)
            {
                References.AddSteps(Utility.GetStepReferences(Config.SourceValue));
            }
            // if source is parse, the source and the start/end could be steps
            else if (Config.Option == SetStepValueTypes.ValueOption.ParsedStep || Config.Option == SetStepValueTypes.ValueOption.Step)
            {
                References.AddStep(Config.SourceValue);

                // parse steps
                if (Utility.IsStep(Config.StartDelimiter))
                {
                    References.AddStep(Config.StartDelimiter);
                }
                if (Utility.IsStep(Config.EndDelimiter))
                {
                    References.AddStep(Config.EndDelimiter);
                }
                if (Utility.IsStep(Config.Replace))
                {
                    References.AddStep(Config.Replace);
                }
                if (Utility.IsStep(Config.ReplaceWith))
                {
                    References.AddStep(Config.ReplaceWith);
                }
                if (Utility.IsStep(Config.ParseStart))
                {
                    References.AddStep(Config.ParseStart);
                }
                if (Utility.IsStep(Config.ParseLength))
                {
                    References.AddStep(Config.ParseLength);
                }
                if (Utility.IsStep(Config.ParseDelimiter))
                {
                    References.AddStep(Config.ParseDelimiter);
                }
                if (Utility.IsStep(Config.ParseElement))
                {
                    References.AddStep(Config.ParseElement);
                }
            }
        }


        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmSetStepValue(Workflow));
        }

        #endregion

    }
}
