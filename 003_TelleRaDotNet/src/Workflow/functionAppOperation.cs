/*
 * Describes the app-operation workflow function to authoring, where one configuration covers
 * several operation kinds selected by AppOperationConfig.OperationType, such as renaming, starting
 * or resuming an app, saving results or cancelling. Each member decodes the config from
 * Workflow.Parameters, branches on the operation kind, and stores any change with SaveToBytes.
 * Source and target steps are kept as parallel lists in step-name form and are written back
 * together through SetStepReferences. The retired kinds DeleteAppImmediately and CompleteApp are
 * migrated in place by ConvertToSystemOperation during validation or a parameter upgrade, which
 * moves the line over to the system-operation function. Execute always throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Authoring.Steps;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public class functionAppOperation : TelleRa.DotNet.Workflow.MFFunctionInterface, TelleRa.DotNet.Workflow.MFFunctionReferences, TelleRa.DotNet.Workflow.MFFunctionPeekConfigurationInterface
    {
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
                return "App Operation";
            }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            AppOperationConfig Config = AppOperationConfig.GetConfig(Workflow.Parameters);
            if (Config.OperationType == AppOperationType.ChangeName)
            {
                return "Change name to \"" + Config.AppName + "\"";
            }
            else if (Config.OperationType == AppOperationType.StartNewApp)
            {
                // When AppName is a step reference, the summary names the step instead of quoting
                // a literal app name. The instance-id clause is appended only when SessionIDStep
                // is non-empty.
                if (Utility.IsStep(Config.AppName))
                    return "Start new app with the name in step " + Config.AppName + (Config.SessionIDStep.Length == 0 ? "" : " and put its instance id into {S:" + Config.SessionIDStep + "}");
                return "Start new app called \"" + Config.AppName + "\"" + (Config.SessionIDStep.Length == 0 ? "" : " and put its instance id into {S:" + Config.SessionIDStep + "}");
            }
            else if (Config.OperationType == AppOperationType.ResumeRunningApp)
            {
                // An empty AppName means the parent app; otherwise AppName is shown as the place
                // the instance id comes from.
                if (Config.AppName.Length == 0)
                    return "Resume the parent app";
                return "Resume the app with the instance id in \"" + Config.AppName + "\"";
            }
            else if (Config.OperationType == AppOperationType.SaveCopyOfResults && Config.ResultSteps != null && Config.ResultSteps.Count > 0)
            {
                return "Save a copy of the selected results";
            }
            else if (Config.OperationType == AppOperationType.CancelApp)
            {
                if (Config.SessionIDStep.Length == 0)
                    return "Cancel and close the current app";
                return "Cancel and close the running app with the instance id " + Utility.MakeStepName(Config.SessionIDStep);
            }
            else
            {
                return EnumDescription<AppOperationType>.GetDisplayName(Config.OperationType);
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                // The flags are combined with bitwise OR, so the function is offered for each of
                // these four events.
                return WorkflowEventType.AfterStepValueChange | WorkflowEventType.AfterStepInput_UICheck | WorkflowEventType.AfterRecordOutput | WorkflowEventType.AfterRecordOutput_UICheck;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*TSK"; 
            }
        }

        public Bitmap Icon
        {
            get
            {
                // Loading failures are swallowed. The getter then returns null, and because the
                // cache stays null it tries again on the next read.
                try
                {
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.AppOperation.png"));
                }
                catch { };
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
                return "Perform an app operation.";
            }
        }

        public string Author
        {
            get
            {
                return "Copyright © TelleRa, LLC.  All Rights Reserved.";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            if (Validating == true)
            {
                AppOperationConfig Config=AppOperationConfig.GetConfig(Workflow.Parameters);
                // Retired kinds are migrated instead of validated: the line is rewritten as a
                // system operation and accepted.
                if (Config.OperationType == AppOperationType.DeleteAppImmediately || Config.OperationType == AppOperationType.CompleteApp)
                {
                    ConvertToSystemOperation(Config, Workflow);
                    return true;
                }
                else if (Config.OperationType == AppOperationType.CompleteTaskNowAndRepeat)
                {
                    // These retired kinds are rejected with an explanatory exception rather than
                    // converted.
                    throw new WorkflowValidationException("The complete, close, and repeat functionality is no longer supported.  Please use a App Operation to first complete and a second App Operation to start the same app if you wish to keep the same effect.");
                }
                else if (Config.OperationType == AppOperationType.SetTaskDeletable || Config.OperationType == AppOperationType.SetTaskNonDeletable)
                {
                    throw new WorkflowValidationException("The marking of apps as deletable or non-deletable is no longer supported.  If you have need for this functionality, please review the release notes for tips on implementing it.");
                }
                else if (Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp || Config.OperationType == AppOperationType.ChangeName)
                {
                    // AppName may be a literal or may contain step references, and it is checked
                    // only when it holds references.
                    if (Utility.IsStep(Config.AppName))
                        AuthoringUtility.ConfirmStepReferences(Config.AppName, Workflow.ParentTask, true);
                    if (Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp)
                    {
                        // Every entry in both mapping lists, source and target, is passed to
                        // ConfirmStepReferences against the parent task.
                        List<string> SourceSteps = Config.SourceSteps;
                        List<string> TargetSteps = Config.TargetSteps;
                        
                        foreach (string S in SourceSteps)
                            AuthoringUtility.ConfirmStepReferences(S, Workflow.ParentTask, true);
                        foreach (string S in TargetSteps)
                            AuthoringUtility.ConfirmStepReferences(S, Workflow.ParentTask, true);

                    }
                    if (Config.OperationType == AppOperationType.StartNewApp)
                    {
                        // StartNewApp also requires a non-empty app name and confirms
                        // SessionIDStep; the name check runs after the reference checks above.
                        if (string.IsNullOrEmpty(Config.AppName)) throw new WorkflowValidationException("The name of the app must be specified.");
                        AuthoringUtility.ConfirmStepReference(Config.SessionIDStep, Workflow.ParentTask, true);
                    }
                }
                else if (Config.OperationType == AppOperationType.SaveCopyOfResults && Config.ResultSteps.Count>0)
                {
                    // Result steps are checked only when the list has entries. Validation for
                    // kinds not matched above, such as CancelApp, returns true without any checks.
                    foreach (string S in Config.ResultSteps)
                        AuthoringUtility.ConfirmStepReference(S, Workflow.ParentTask, false);
                }
                return true;
            }

            // Cancel returns false and any other dialog result counts as accepted; the form is
            // disposed on exit.
            using (frmAppOperation f = new frmAppOperation(Workflow))
            {
                if (f.ShowDialog() == DialogResult.Cancel)
                    return false;
            }
            return true;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // Grid definition changes return before the config is decoded, so the parameters stay
            // untouched.
            if (Change == ChangeType.GridDefinitionChanged)
                return;
            AppOperationConfig Config=AppOperationConfig.GetConfig(Workflow.Parameters);
           
            if (Change == ChangeType.StepRenamed)
            {
                // AppName can embed step references inside text, so it is rewritten through
                // UpdateStepReferences rather than compared as a whole.
                Config.AppName = AuthoringUtility.UpdateStepReferences(Config.AppName, Source.ToString(), Target.ToString());

                // Result steps hold plain step names. They are replaced on an exact match and then
                // assigned back through the property.
                List<string> Targets = Config.ResultSteps;
                for (int i = 0; i < Targets.Count; i++)
                {
                    if (Targets[i] == Source.ToString())
                        Targets[i] = Target.ToString();
                }
                Config.ResultSteps = Targets;
                
                List<string> SourceSteps = Config.SourceSteps;
                List<string> TargetSteps = Config.TargetSteps;
                // Mapping entries are stored in step-name form, so each is converted with
                // ConvertStepName before comparison and rewritten with MakeStepName. The loop
                // reads SourceSteps with the TargetSteps index, so the two lists must be the same
                // length.
                if (Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp)
                {
                    for (int i = 0; i < TargetSteps.Count; i++)
                    {
                        if (Utility.IsStep(TargetSteps[i]) && Utility.ConvertStepName(TargetSteps[i]) == Source.ToString())
                            TargetSteps[i] = Utility.MakeStepName(Target.ToString());
                        if (Utility.IsStep(SourceSteps[i]) && Utility.ConvertStepName(SourceSteps[i]) == Source.ToString())
                            SourceSteps[i] = Utility.MakeStepName(Target.ToString());
                    }
                }
                // For the other operation kinds SetStepReferences still runs and stores the lists
                // unchanged.
                Config.SetStepReferences(SourceSteps, TargetSteps);
                // SessionIDStep is a plain name and is matched exactly.
                if (Config.SessionIDStep == Source.ToString())
                    Config.SessionIDStep = Target.ToString();
            }
            else if (Change == ChangeType.StepDeleted)
            {
                List<string> SourceSteps = Config.SourceSteps;
                List<string> TargetSteps = Config.TargetSteps;
            
                if (Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp)
                {
                    // The loop walks backwards so that RemoveAt does not shift entries not yet
                    // visited. A pair is removed from both lists when either side references the
                    // deleted step, which keeps the lists aligned; for example, three pairs with a
                    // match at index 1 leave two pairs.
                    for (int i = TargetSteps.Count-1; i >=0; i--)
                    {
                        if (Utility.IsStep(TargetSteps[i]) && Utility.ConvertStepName(TargetSteps[i]) == Source.ToString())
                        {
                            SourceSteps.RemoveAt(i);
                            TargetSteps.RemoveAt(i);
                        }
                        else if (Utility.IsStep(SourceSteps[i]) && Utility.ConvertStepName(SourceSteps[i]) == Source.ToString())
                        {
                            SourceSteps.RemoveAt(i);
                            TargetSteps.RemoveAt(i);
                        }
                    }
                    Config.SetStepReferences(SourceSteps, TargetSteps);
                }
            }
            else if (Change == ChangeType.UpgradeParameters)
            {
                // After conversion the method returns without saving Config, because the save
                // below would overwrite the system-operation parameters that
                // ConvertToSystemOperation has just written.
                if (Config.OperationType == AppOperationType.DeleteAppImmediately || Config.OperationType == AppOperationType.CompleteApp)
                {
                    ConvertToSystemOperation(Config, Workflow);
                    return; 
                }
            }
            // This is reached for rename, delete, an upgrade without conversion and any other
            // change type; for the other change types it re-saves the config unchanged.
            Workflow.Parameters = Config.SaveToBytes();
        }

        /// <summary>
        /// The retired types map to DeleteCurrentInstance and CompleteCurrentInstance. The new
        /// function's parameters start from a default config, built from null.
        /// </summary>
        public void ConvertToSystemOperation(AppOperationConfig Config, LibraryWorkflow Workflow)
        {
            SystemOperationConfig Config2=SystemOperationConfig.GetConfig(null);
            // For any other kind, Config2 keeps its default OperationType.
            if (Config.OperationType == AppOperationType.DeleteAppImmediately)
                Config2.OperationType = SystemOperationType.DeleteCurrentInstance;
            else if (Config.OperationType == AppOperationType.CompleteApp)
                Config2.OperationType = SystemOperationType.CompleteCurrentInstance;

            // A temporary instance supplies the system-operation function's UniqueID. FunctionID
            // and Parameters are replaced together, so the line's new function reads parameters in
            // its own format.
            functionSystemOperation Function=new functionSystemOperation();
            Workflow.FunctionID = Function.UniqueID;
            Workflow.Parameters = Config2.SaveToBytes();
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            AppOperationConfig Config=AppOperationConfig.GetConfig(Workflow.Parameters);
            // App-name references count for rename, start and resume; the mapping lists count only
            // for start and resume.
            if (Config.OperationType == AppOperationType.ChangeName || Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp)
            {
                References.AddSteps(Utility.GetStepReferences(Config.AppName));
                if (Config.OperationType == AppOperationType.StartNewApp || Config.OperationType == AppOperationType.ResumeRunningApp)
                {
                    foreach (string S in Config.SourceSteps)
                    {
                        if (Utility.IsStep(S))
                            References.AddStep(Utility.ConvertStepName(S));
                    }
                    LibraryTask Task = Workflow.ParentTask;
                    // Target steps are added only if the parent task still has a step with that
                    // name, while source steps are added whenever they are step references.
                    foreach (string S in Config.TargetSteps)
                    {
                        if (Utility.IsStep(S) && Task.LibrarySteps.HasStepName(Utility.ConvertStepName(S)))
                            References.AddStep(Utility.ConvertStepName(S));
                    }
                    // For StartNewApp, SessionIDStep is added whenever it is non-null.
                    if (Config.OperationType == AppOperationType.StartNewApp && Config.SessionIDStep!=null)
                        References.AddStep(Config.SessionIDStep);
                }
            }
            else if (Config.OperationType == AppOperationType.SaveCopyOfResults && Config.ResultSteps.Count>0)
            {
                References.AddSteps(Config.ResultSteps.ToArray());
            }
            else if (Config.OperationType == AppOperationType.CancelApp && Config.SessionIDStep!=null && Config.SessionIDStep.Length>0)
            {
                References.AddStep(Config.SessionIDStep);
            }
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmAppOperation(Workflow));
        }

        #endregion
    }
}
