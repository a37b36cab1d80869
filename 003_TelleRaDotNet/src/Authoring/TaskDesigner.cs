/*
 * Keeps a library task's screen layouts and workflows consistent when one of its steps changes,
 * and validates the whole task before use. The designer subscribes to the task's StepChange event,
 * and each change goes to a handler that loads task.ScreenLayout into a layout collection, walks
 * every layout, page and page view to patch the controls bound to the step, and writes the bytes
 * back. Rename, delete and grid-definition changes first run AutoCorrect, which updates every
 * step's attributes, the task attributes and each non-deleted workflow through the design-time
 * engine. After the handler runs, the change is forwarded to TaskChanged subscribers. ValidateTask
 * checks step names, lists, grid structure and the timer step, then configures each enabled
 * workflow through the engine and returns the warnings it collected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TelleRa.AppRuntime;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Workflow;
using ScreenControl = System.Windows.Forms.Control;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// Holds a subscription to the task's StepChange event for as long as it holds the task;
    /// assigning Task or calling Dispose removes that subscription.
    /// </summary>
    public class TaskDesigner : IDisposable
    {
        /// <summary>
        /// The task being designed. The step handlers dereference it without a null check, which
        /// works because they are only reached through the StepChange subscription, and that
        /// subscription only exists while this field is non-null.
        /// </summary>
        private LibraryTask task;
        /// <summary>
        /// Engine that autocorrects and configures individual workflows by function ID; Dispose
        /// sets it to null.
        /// </summary>
        private WorkflowDesignTimeEngine workflowDesignEngine;
        /// <summary>
        /// Backing delegate for TaskChanged, kept as a field so Task_StepChange can invoke every
        /// subscriber directly after its own handling.
        /// </summary>
        private StepChangeHandler taskChanged;

        #region Constructors
        /// <summary>
        /// A null task is accepted; no subscription is made then, and a task can be attached later
        /// through the Task property.
        /// </summary>
        public TaskDesigner(LibraryTask Task, WorkflowDesignTimeEngine WorkflowDesignEngine)
        {
            task = Task;
            workflowDesignEngine = WorkflowDesignEngine;

            if (task != null)
            {
                task.StepChange += new StepChangeHandler(Task_StepChange);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Sends each change to the matching layout handler, then forwards it to TaskChanged
        /// listeners. For renames, prompt changes and grid changes, a null OldData returns early,
        /// so listeners are not told either. If a handler throws its AutoCorrectException, the
        /// exception leaves this method before the listeners run.
        /// </summary>
        void Task_StepChange(LibraryStepChange ChangeType, LibraryStep ChangedStep, object OldData)
        {
            switch (ChangeType)
            {
                case LibraryStepChange.StepRenamed:
                    if (OldData == null) { return; }
                    // OldData carries the previous name, while ChangedStep.StepName already holds
                    // the new one.
                    OnStepRename(OldData.ToString(), ChangedStep.StepName);
                    break;
                case LibraryStepChange.StepDeleted:
                    OnStepDelete(ChangedStep);
                    break;
                case LibraryStepChange.InputMechanismChanged:
                    OnStepInputMechanismChange((ResultInputMechanism)OldData, ChangedStep);
                    break;
                case LibraryStepChange.DefaultPromptChanged:
                    if (OldData == null) { return; }
                    OnStepPromptChange(OldData.ToString(), ChangedStep);
                    break;
                case LibraryStepChange.GridDefinitionChanged:
                    if (OldData == null) { return; }
                    OnGridDefinitionChanged((GridDefinition)OldData, ChangedStep);
                    break;
                case LibraryStepChange.InputTypeChanged:
                    OnInputTypeChanged((ResultType)OldData, ChangedStep);
                    break;
            }

            //pass to any listeneres that they should be aware of
            if (taskChanged != null)
            { taskChanged(ChangeType, ChangedStep, OldData); }
        }

        /// <summary>
        /// Custom accessors combine into and remove from the single delegate field. Delegate.Remove
        /// returns the list unchanged when the handler is not registered, so a duplicate remove
        /// does nothing.
        /// </summary>
        public event StepChangeHandler TaskChanged
        {
            add
            { taskChanged = (StepChangeHandler)Delegate.Combine(taskChanged, value); }
            remove
            { taskChanged = (StepChangeHandler)Delegate.Remove(taskChanged, value); }
        }
        #endregion

        #region WorkflowEngine
        /// <summary>
        /// Exposes the engine so callers use the same instance this designer validates and
        /// autocorrects with.
        /// </summary>
        public WorkflowDesignTimeEngine WorkflowDesignEngine
        {
            get { return workflowDesignEngine; }
        }
        #endregion

        #region Properties
        public LibraryTask Task
        {
            get { return task; }
            // Swaps the task while keeping exactly one subscription, on the new task only. If a
            // task was attached before, listeners are then told that all of its steps were
            // deleted. This happens even when the same task is assigned again or the new value is
            // null.
            set
            {
                bool TaskUnloaded = false;
                if (task != null)
                {
                    TaskUnloaded = true;
                    // A freshly built delegate over the same method and target compares equal to
                    // the one added earlier, so this unsubscribe works.
                    task.StepChange -= new StepChangeHandler(Task_StepChange);
                    task = null;
                }
                task = value;
                if (task != null)
                {
                    task.StepChange += new StepChangeHandler(Task_StepChange);
                }

                if (TaskUnloaded)
                {
                    //report deletion of ALL STEPS
                    try
                    {
                        // A StepDeleted change with a null step and null old data signals that
                        // every step went away. Exceptions from listeners are swallowed here,
                        // unlike in Task_StepChange, so a failing listener cannot stop the task
                        // swap.
                        if (taskChanged != null) { taskChanged(LibraryStepChange.StepDeleted, null, null); }
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region Step Methods & Properties
        /// <summary>
        /// Updates the style of controls bound to the step in non-print layouts, and only where the
        /// control still has the style implied by the old input mechanism. A style the author
        /// changed by hand in a layout is therefore kept. Any failure is replaced by an
        /// AutoCorrectException that names the step, and the original message is dropped.
        /// </summary>
        private void OnStepInputMechanismChange(ResultInputMechanism OldPrompt, LibraryStep ChangedStep)
        {
            if (task.ScreenLayout != null)
            {
                try
                {
                    bool Updated = false;
                    MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);
                    // Layout, page and page-view indexers take UInt32, so all the nested loops
                    // count with unsigned integers.
                    for (UInt32 i = 0; i < Layouts.Count; i++)
                    {
                        MFScreenLayout Layout = Layouts[i];
                        // Print layouts are left alone when the input mechanism changes.
                        if (Layout.TargetDevice == ScreenLayoutType.Print) { continue; }
                        for (UInt32 x = 0; x < Layout.PageCount; x++)
                        {
                            MFPage Page = Layout[x];
                            for (UInt32 c = 0; c < Page.PageViewCount; c++)
                            {
                                MFPageView pageView = Page[c];
                                if (pageView.Controls.HasControl(ChangedStep.StepName))
                                {
                                    MFControl control = pageView.Controls.GetControlByName(ChangedStep.StepName);
                                    if (control != null)
                                    {
                                        StepStyle OldStyle = AuthoringUtility.InputMechanismToStepStyle(OldPrompt);
                                        // For example, if the old mechanism maps to style A and
                                        // the control shows style A, it gets the new mechanism's
                                        // style; if the control shows style B, it is left as is.
                                        if (OldStyle == control.StepStyle)
                                        {
                                            control.StepStyle = AuthoringUtility.InputMechanismToStepStyle(ChangedStep.InputMechanism);
                                            Updated = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The layout bytes are rewritten only when at least one control actually
                    // changed.
                    if (Updated)
                    { task.ScreenLayout = Layouts.SaveToBytes(); }
                }
                catch
                {
                    throw new AutoCorrectException("An error has occurred while attempting to update the input style on the " +
                                ((char)34) + ChangedStep.StepName + ((char)34) +
                                " step in your screen layout(s).  Some screen layouts may not have the correct input style until they are " +
                                "manually corrected.");
                }
            }
        }

        /// <summary>
        /// Replaces control captions with the step's new default prompt in every layout, print ones
        /// included. Label steps are skipped entirely. Only captions still equal to the old prompt
        /// change: with old "Qty" and new "Quantity", a control captioned "Qty" becomes "Quantity",
        /// while one captioned "Count" stays as it is.
        /// </summary>
        private void OnStepPromptChange(string OldPrompt, LibraryStep ChangedStep)
        {
            if (task.ScreenLayout != null && ChangedStep.InputType != ResultType.Label)
            {
                try
                {
                    MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);
                    for (UInt32 i = 0; i < Layouts.Count; i++)
                    {
                        MFScreenLayout Layout = Layouts[i];
                        for (UInt32 x = 0; x < Layout.PageCount; x++)
                        {
                            MFPage Page = Layout[x];
                            for (UInt32 c = 0; c < Page.PageViewCount; c++)
                            {
                                MFPageView pageView = Page[c];
                                if (pageView.Controls.HasControl(ChangedStep.StepName))
                                {
                                    MFControl control = pageView.Controls.GetControlByName(ChangedStep.StepName);
                                    if (control != null && control.LabelCaption == OldPrompt)
                                    {
                                        control.LabelCaption = ChangedStep.DefaultPrompt;
                                    }
                                }
                            }
                        }
                    }

                    // Unlike the input-mechanism handler, this writes the bytes back whenever
                    // loading and walking succeed, even if no caption matched.
                    task.ScreenLayout = Layouts.SaveToBytes();
                }
                catch
                {
                    throw new AutoCorrectException("An error has occurred while attempting to update the prompts on this step in your " +
                                "screen layout(s).  Some screen layouts may not have the correct prompt until they are " +
                                "manually corrected.");
                }
            }
        }

        /// <summary>
        /// Runs workflow and attribute autocorrection before touching layouts. If the layout update
        /// then fails, the workflows already use the new name, while some layouts may still refer
        /// to the old one.
        /// </summary>
        private void OnStepRename(string OldName, string NewName)
        {
            AutoCorrect(ChangeType.StepRenamed, OldName, NewName);

            if (task.ScreenLayout != null)
            {
                try
                {
                    MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);

                    for (UInt32 i = 0; i < Layouts.Count; i++)
                    {
                        MFScreenLayout Layout = Layouts[i];
                        for (UInt32 x = 0; x < Layout.PageCount; x++)
                        {
                            MFPage Page = Layout[x];
                            for (UInt32 c = 0; c < Page.PageViewCount; c++)
                            {
                                MFPageView pageView = Page[c];

                                // fix any control that currently refers to the old step name in PropertyController
                                List<MFControl> controlsUsingOldPropertyController = pageView.Controls.GetControlsUsingPropertyController(OldName);
                                // A null result means no control in this page view names the old
                                // step as its property controller.
                                if (controlsUsingOldPropertyController != null)
                                {
                                    foreach (MFControl ctrl in controlsUsingOldPropertyController)
                                    {
                                        // Controls driven by the renamed step keep that link by
                                        // pointing at the new name.
                                        ctrl.PropertyController = NewName;
                                    }
                                }

                                if (pageView.Controls.HasControl(OldName)) 
                                {
                                    MFControl Control = pageView.Controls.GetControlByName(OldName);
                                    // The control keeps its position and settings; only its name,
                                    // and for print layouts possibly its caption, follow the step.
                                    Control.Name = NewName;
                                    // Only print layouts copy the step name into the caption,
                                    // and only when the caption still equals the old name.
                                    if (Layout.TargetDevice == ScreenLayoutType.Print &&
                                        Control.LabelCaption == OldName)
                                    {
                                        Control.LabelCaption = NewName;
                                    }
                                }
                            }
                        }
                    }
                    task.ScreenLayout = Layouts.SaveToBytes();
                }
                catch
                {
                    throw new AutoCorrectException("An error has occurred while attempting to rename the referenced step on your screen " +
                                   "layout(s).  Some screen layouts may not work properly until they are manually corrected.");
                }
            }
        }

        /// <summary>
        /// Removes the deleted step from workflows, attributes and every page view of every layout.
        /// The LibraryStep itself is passed to AutoCorrect as Source, and AutoCorrect turns it into
        /// text with ToString.
        /// </summary>
        private void OnStepDelete(LibraryStep DeletedStep)
        {
            AutoCorrect(ChangeType.StepDeleted, DeletedStep, null);
            if (task.ScreenLayout != null)
            {
                try
                {
                    MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);

                    for (UInt32 i = 0; i < Layouts.Count; i++)
                    {
                        MFScreenLayout Layout = Layouts[i];
                        for (UInt32 x = 0; x < Layout.PageCount; x++)
                        {
                            MFPage Page = Layout[x];
                            for (UInt32 c = 0; c < Page.PageViewCount; c++)
                            {
                                MFPageView pageView = Page[c];

                                // A deleted property controller step keeps its controls on screen and only
                                // clears the controller links to it; any other step has its
                                // control removed.
                                if (DeletedStep.InputType == ResultType.PropertyController)
                                {
                                    List<MFControl> controlsUsingPropertyController = pageView.Controls.GetControlsUsingPropertyController(DeletedStep.StepName);
                                    // A null list means no control in this page view uses the
                                    // deleted controller.
                                    if(controlsUsingPropertyController != null)
                                    {
                                        foreach (MFControl ctrl in controlsUsingPropertyController)
                                        {
                                            // Clearing the link leaves the dependent control on
                                            // screen with no controller.
                                            ctrl.PropertyController = null;
                                        }
                                    }
                                }
                                else
                                {
                                    // Called for every page view without a HasControl check; page
                                    // views without such a control are still visited, and the
                                    // bytes are saved afterwards.
                                    pageView.Controls.Remove(DeletedStep.StepName);
                                }
                            }
                        }
                    }
                    task.ScreenLayout = Layouts.SaveToBytes();
                }
                catch (Exception ex)
                {
                    // Unlike the other handlers, this one keeps the underlying exception message
                    // in the text shown to the author.
                    throw new AutoCorrectException(
                                 "An unexpected error has occurred while attempting to update your screen layout(s).  Some screen layouts " +
                                 "may not work properly until they are manually corrected.\r\n\r\nError: " + ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Passes the old definition as Source and the step as Target to AutoCorrect. It then
        /// reshapes only the bound controls that already carry a grid style, using both the old and
        /// the new definition.
        /// </summary>
        private void OnGridDefinitionChanged(GridDefinition OldDefinition, LibraryStep ChangedStep)
        {
            //notify workflow engines of changes
            AutoCorrect(ChangeType.GridDefinitionChanged, OldDefinition, ChangedStep);

            if (task.ScreenLayout != null)
            {
                try
                {
                    MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);

                    // Go through each screen layout and make the grid style of every control bound to the step
                    // compatible with the new grid definition.
                    for (UInt32 i = 0; i < Layouts.Count; i++)
                    {
                        MFScreenLayout Layout = Layouts[i];
                        for (UInt32 x = 0; x < Layout.PageCount; x++)
                        {
                            MFPage Page = Layout[x];
                            for (UInt32 c = 0; c < Page.PageViewCount; c++)
                            {
                                MFPageView pageView = Page[c];
                                if (pageView.Controls.HasControl(ChangedStep.StepName))
                                {
                                    MFControl Control = pageView.Controls.GetControlByName(ChangedStep.StepName);
                                    if (Control != null && Control.GridStyle != null)
                                    {
                                        // EnsureGridStyleCompatible gets the old definition as
                                        // well, so it can compare it with the step's current
                                        // definition.
                                        Control.GridStyle = AuthoringUtility.EnsureGridStyleCompatible(
                                            Control.GridStyle,
                                            OldDefinition,
                                            ChangedStep.Attributes.GridDefinition);
                                    }
                                }
                            }
                        }
                    }
                    // The bytes are written back even when no control in any layout was bound to
                    // the step.
                    task.ScreenLayout = Layouts.SaveToBytes();
                }
                catch (Exception ex)
                {
                    throw new AutoCorrectException(
                        "An error has occurred while attempting to apply the grid definition changes to your screen layout(s).  Some screen layouts " +
                        "may not work properly until they are manually corrected.\r\n\r\nDetails: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reacts only when the input type moves into or out of MultiValueGrid, which amounts to an
        /// exclusive-or of the two comparisons. Text to MultiValueGrid targets a grid control,
        /// MultiValueGrid to Function targets a step control, and Text to Number changes nothing
        /// here.
        /// </summary>
        private void OnInputTypeChanged(ResultType OldType, LibraryStep ChangedStep)
        {
            // Only a change into or out of MultiValueGrid touches layouts, since only those swap the control
            // kind.
            if ((ChangedStep.InputType == ResultType.MultiValueGrid && OldType != ResultType.MultiValueGrid) ||
                (ChangedStep.InputType != ResultType.MultiValueGrid && OldType == ResultType.MultiValueGrid))
            {
                if (task.ScreenLayout != null)
                {
                    try
                    {
                        bool Updated = false;
                        // Step stands for a plain step control and Grid for a grid; the
                        // target kind follows from the new input type.
                        ControlType newScreenControl = ControlType.Step;
                        // The target control kind depends only on the new input type, never on the
                        // old one.
                        if (ChangedStep.InputType == ResultType.MultiValueGrid) { newScreenControl = ControlType.Grid; }
                        MFScreenLayoutCollection Layouts = MFScreenLayoutCollection.LoadFromBytes(task.ScreenLayout);
                        for (UInt32 i = 0; i < Layouts.Count; i++)
                        {
                            MFScreenLayout Layout = Layouts[i];
                            for (UInt32 x = 0; x < Layout.PageCount; x++)
                            {
                                MFPage Page = Layout[x];
                                for (UInt32 c = 0; c < Page.PageViewCount; c++)
                                {
                                    MFPageView pageView = Page[c];
                                    if (pageView.Controls.HasControl(ChangedStep.StepName))
                                    {
                                        MFControl control = pageView.Controls.GetControlByName(ChangedStep.StepName);
                                        // When the bound control is the wrong kind, it is rebuilt
                                        // as a proxy of the right kind with the same bounds,
                                        // anchoring, font and name. The old control is then
                                        // removed and the proxy is added in its place.
                                        if (newScreenControl != control.ControlType)
                                        {
                                            ScreenControl replacementControl = null;
                                            if (newScreenControl == ControlType.Step)
                                            {
                                                // A new step control gets the step name as its
                                                // caption and the ComboList style; it does not copy
                                                // the previous control's caption.
                                                replacementControl = new StepControlProxy();
                                                ((StepControlProxy)replacementControl).LabelCaption = ChangedStep.StepName;
                                                ((StepControlProxy)replacementControl).Style = StepStyle.ComboList;
                                            }
                                            else if (newScreenControl == ControlType.Grid)
                                            {
                                                // A new grid control gets a fresh grid style built
                                                // from the step's current grid definition.
                                                replacementControl = new ClientGridProxy();
                                                ((ClientGridProxy)replacementControl).GridStyle = new GridStyle(ChangedStep.Attributes.GridDefinition);
                                            }
                                            else
                                            {
                                                continue;
                                            }

                                            replacementControl.Bounds = new System.Drawing.Rectangle(
                                                    control.Left, control.Top, control.Width, control.Height);
                                            replacementControl.Anchor = control.Anchoring;
                                            replacementControl.Font = control.Font;
                                            replacementControl.Name = ChangedStep.StepName;
                                            // Removing before adding keeps a single control with
                                            // this step name in the page view.
                                            pageView.Controls.Remove(ChangedStep.StepName);
                                            pageView.Controls.Add(new MFControl(replacementControl));
                                            // The proxy is disposed right after it is wrapped, so
                                            // the layout keeps only the MFControl built from it.
                                            replacementControl.Dispose();
                                        }
                                        else
                                        {
                                            // The control is already the right kind, so only its
                                            // caption or grid style is reset from the step.
                                            if (newScreenControl == ControlType.Step)
                                            {
                                                control.LabelCaption = ChangedStep.DefaultPrompt;
                                            }
                                            else if (newScreenControl == ControlType.Grid)
                                            {
                                                control.GridStyle = new GridStyle(ChangedStep.Attributes.GridDefinition);
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        // Any bound control, whether replaced or only refreshed,
                                        // marks the layouts for saving.
                                        Updated = true;
                                    }
                                }
                            }
                        }

                        if (Updated)
                        { task.ScreenLayout = Layouts.SaveToBytes(); }
                    }
                    catch
                    {
                        throw new AutoCorrectException("An error has occurred while attempting to update the input type on the " +
                                ((char)34) + ChangedStep.StepName + ((char)34) +
                                " step in your screen layout(s).  Some screen layouts may not have the correct input style until they are " +
                                "manually corrected.");
                    }
                }
            }
        }

        #endregion

        #region Page Methods
        /// <summary>
        /// Page renames do not come through StepChange, so the page editor must call this itself.
        /// It only autocorrects workflows, with no list for warnings, so engine failures are
        /// dropped.
        /// </summary>
        public void PageNameChanged(string OldPageName, string NewPageName)
        {
            AutoCorrect(ChangeType.UIPageNameChanged, OldPageName, NewPageName);
        }
        #endregion

        #region Print Layout Methods
        /// <summary>
        /// Same as PageNameChanged but for print layout names; workflows only, and failures are not
        /// reported.
        /// </summary>
        public void PrintLayoutNameChanged(string OldLayoutName, string NewLayoutName)
        {
            AutoCorrect(ChangeType.UIPrintLayoutNameChanged, OldLayoutName, NewLayoutName);
        }
        #endregion

        #region AutoCorrect
        /// <Summary>
        /// This method validates that the entire task is correct and will internally prepare any required data for
        ///  the runtime layer.  In addition to that, this method will also do any required version upgrading to make
        ///  older versions compatible with the current version.
        /// </Summary>
        public List<WorkflowValidationException> ValidateTask()
        {
            // Declared outside the try so the outer catch can name the last step examined.
            LibraryStep Step = null;

            //ensure no duplicate steps
            Dictionary<string, string> StepIndex;
            int StepCount;
            int s;

            try
            {
                // Used as a set of live step names; the values are always null.
                StepIndex = new Dictionary<string, string>();
                StepCount = task.LibrarySteps.Count;
                for (s = 0; s < StepCount; s++)
                {
                    Step = task.LibrarySteps[s];
                    // Deleted steps are not checked, so a deleted step may share its name with a
                    // live one.
                    if (!Step.IsDeleted)
                    {
                        // With steps "A", "B", "A", the third step throws here, and the outer
                        // catch names step "A".
                        if (StepIndex.ContainsKey(Step.StepName))
                        {
                            throw new AutoCorrectException("The step name has been used more than once.  " +
                                "Step names must be unique.");
                        }
                        else
                        { StepIndex.Add(Step.StepName, null); }

                        try
                        {
                            // List errors are wrapped once here and then again by the outer catch,
                            // which adds the step name.
                            Step.Attributes.VerifyList(task);
                        }
                        catch(Exception e)
                        { throw new AutoCorrectException("There is an error on the list: " + e.Message); }

                        if (Step.InputType == ResultType.MultiValueGrid && Step.Attributes.GridDefinition == null)
                        {
                            throw new AutoCorrectException(
                                "A multi-value step cannot accept values until its structure has been defined.  " +
                                "Please define the grid structure for this step.");
                        }

                        // Non-grid steps lose any leftover grid definition, so an input type
                        // changed away from MultiValueGrid leaves no stale structure behind.
                        if (Step.InputType != ResultType.MultiValueGrid && Step.Attributes.GridDefinition != null)
                        {
                            Step.Attributes.GridDefinition = null;
                        }
                    }
                }
                StepIndex.Clear();
                StepIndex = null;
            }
            catch (Exception e)
            {
                // Every failure in the loop, including the AutoCorrectExceptions thrown above, is
                // wrapped once more with two leading line breaks and the quoted step name. The
                // first failing step stops all validation.
                throw new AutoCorrectException(
                    "\r\n\r\nThere is an error on the step " + ((char)34) + Step.StepName +
                    ((char)34) + ".  " + e.Message);
            }

            
            // Checked only when the timer step names an existing step; a name that matches no step
            // passes this test.
            if (task.Attributes.TimerStep != null && task.Attributes.TimerStep.Length > 0 && 
                task.LibrarySteps.HasStepName(task.Attributes.TimerStep) &&
                task.LibrarySteps[task.Attributes.TimerStep].InputType != ResultType.Function)
            {
                throw new AutoCorrectException(
                    "The step " + ((char)34) + task.Attributes.TimerStep + ((char)34) +
                    " is set to automatically execute on an interval but it is not a function step.  Only functions can automatically be executed on a timed interval.");
            }
            
            //Get all defined workflow functions to detect which functions are in use on this task
            Dictionary<string, string> FunctionList = new Dictionary<string, string>();

            List<WorkflowValidationException> WarningLogs;

            // Collects the function IDs of every enabled, non-deleted workflow it visits while
            // configuring them. Errors are thrown, and only warnings are returned.
            WarningLogs = ValidateWorkflow(FunctionList);
            // Function usage and the validated version are recorded only when every check above
            // passed, because any thrown exception skips both calls.
            task.Attributes.AuthoringAttributes.UpdateFunctionUsage(FunctionList, workflowDesignEngine);

            task.Attributes.UpdateVersion();

            return WarningLogs;
        }

        /// <summary>
        /// Validates the step workflows in collection order, then the task's TaskStart and
        /// ServerWorkflow workflows. The first error, as opposed to a warning, aborts all remaining
        /// checks.
        /// </summary>
        private List<WorkflowValidationException> ValidateWorkflow(Dictionary<string, string> FunctionList)
        {
            List<WorkflowValidationException> Warnings = new List<WorkflowValidationException>();

            //Validate Step Functions
            for (int i = 0; i < task.LibrarySteps.Count; i++)
            {
                LibraryStep Step = task.LibrarySteps[i];
                if (!Step.IsDeleted)
                {
                    // Non-grid steps are checked before and after a value change, grid steps on a
                    // row change and a cell edit; other events on steps are not validated here.
                    if (Step.InputType != ResultType.MultiValueGrid)
                    {
                        ValidateWorkflow(WorkflowEventType.BeforeStepValueChanged, Step.LibraryWorkflow, Warnings, FunctionList);
                        ValidateWorkflow(WorkflowEventType.AfterStepValueChange, Step.LibraryWorkflow, Warnings, FunctionList);
                    }
                    else
                    {
                        ValidateWorkflow(WorkflowEventType.GridRowChange, Step.LibraryWorkflow, Warnings, FunctionList);
                        ValidateWorkflow(WorkflowEventType.GridCellEdited, Step.LibraryWorkflow, Warnings, FunctionList);
                    }
                }
            }

            //Validate Task Functions
            ValidateWorkflow(WorkflowEventType.TaskStart, task.Workflow, Warnings, FunctionList);
            ValidateWorkflow(WorkflowEventType.ServerWorkflow, task.Workflow, Warnings, FunctionList);

            return Warnings;
        }

        /// <summary>
        /// Configures each workflow registered for one event, in execution order. Deleted and
        /// disabled workflows are skipped. The function ID is recorded before Configure, so a
        /// workflow whose configuration fails still counts as using its function.
        /// </summary>
        private void ValidateWorkflow(WorkflowEventType WorkflowEvent, LibraryWorkflowCollection Workflow, List<WorkflowValidationException> WarningLogs, Dictionary<string, string> FunctionList)
        {
            List<LibraryWorkflow> ExecOrder = Workflow.GetInExecuteOrder(WorkflowEvent);
            LibraryWorkflow CurrWorkflow = null;
            // Counts only the workflows that are not skipped, because continue jumps past the
            // increment. With the order [disabled, X, Y] and Y failing, Y is reported at index 1.
            int WorkflowNumber = 1;
            for (int w = 0; w < ExecOrder.Count; w++)
            {
                try
                {
                    CurrWorkflow = ExecOrder[w];
                    if (CurrWorkflow.IsDeleted || CurrWorkflow.Disabled)
                    { continue; }
                    else if (FunctionList != null)
                    { FunctionList[CurrWorkflow.FunctionID] = CurrWorkflow.FunctionID; }

                    // A false return is turned into a generic exception, which the general catch
                    // below reports as an error rather than a warning.
                    if (!workflowDesignEngine.Configure(CurrWorkflow.FunctionID, this, CurrWorkflow, true))
                    { throw new Exception("Unspecified validation failure."); }
                }
                catch (WorkflowValidationException ex)
                {
                    // Rebuilds the exception so it carries the collection's owner, the event and
                    // the position. In the warning branch a new instance is logged and the loop
                    // moves on to the next workflow.
                    WorkflowValidationException ex2 = new WorkflowValidationException(
                        Workflow.Parent,
                        WorkflowEvent,
                        WorkflowNumber - 1,
                        ex.Message,
                        ex.Warning);

                    if (ex2.Warning)
                    {
                        WarningLogs.Add(new WorkflowValidationException(Workflow.Parent, WorkflowEvent, WorkflowNumber - 1, ex.Message, true));
                    }
                    else { throw ex2; }
                }
                catch (Exception e)
                {
                    // Any other failure becomes a non-warning validation error for this owner and
                    // event, and it stops validation.
                    throw new WorkflowValidationException(Workflow.Parent, WorkflowEvent, WorkflowNumber - 1, e.Message, false);
                }
                WorkflowNumber++;
            }
        }

        /// <summary>
        /// Supplies no warning list, so engine failures during autocorrection are silently ignored.
        /// </summary>
        private void AutoCorrect(ChangeType ChangeType, object Source, object Target)
        {
            List<WorkflowValidationException> Warnings = null;
            AutoCorrect(ChangeType, Source, Target, ref Warnings);
        }

        /// <summary>
        /// Spreads a change over the attributes and workflows of every step in the collection,
        /// deleted steps included since none are skipped, and then over the task attributes and
        /// task workflows. Failures in one workflow never stop the rest; they are only recorded
        /// when a warning list is supplied.
        /// </summary>
        private void AutoCorrect(ChangeType ChangeType, object Source, object Target, ref List<WorkflowValidationException> Warnings)
        {
            LibraryWorkflowCollection Workflow = null;
            LibraryWorkflow CurrWorkflow = null;
            int Count = 0;
            int WorkflowNumber = 1;

            LibraryStepCollection Steps = task.LibrarySteps;
            for (int i = 0, l = Steps.Count; i < l; i++)
            {
                LibraryStep Step = Steps[i];
                // Change types without a case here, such as upgrades and page renames, reach only
                // the workflows.
                switch (ChangeType)
                {
                    case ChangeType.StepRenamed:
                        Step.Attributes.StepRenamed(Source.ToString(), Target.ToString());
                        break;
                    case ChangeType.StepDeleted:
                        Step.Attributes.StepDeleted(Source.ToString());
                        break;
                    case ChangeType.GridDefinitionChanged:
                        Step.Attributes.GridDefinitionChanged((GridDefinition)Source, (LibraryStep)Target);
                        break;
                }

                // Walks the raw collection order, not execution order, and skips deleted workflows
                // without counting them.
                Workflow = Step.LibraryWorkflow;
                Count = Workflow.Count;
                WorkflowNumber = 1;
                for (int c = 0; c < Count; c++)
                {
                    try
                    {
                        CurrWorkflow = Workflow[c];
                        if (CurrWorkflow.IsDeleted) { continue; }
                        workflowDesignEngine.AutoCorrect(CurrWorkflow,
                                ChangeType, Source, Target);
                    }
                    catch (Exception ex)
                    {
                        // Failures in disabled workflows are dropped even when a list is supplied.
                        if (Warnings != null && !CurrWorkflow.Disabled)
                        {
                            Warnings.Add(new WorkflowValidationException(
                                Step,
                                CurrWorkflow.WorkflowType,
                                WorkflowNumber - 1,
                                ex.Message,
                                false));
                        }
                    }
                    WorkflowNumber++;
                }
            }

            // Task-level attributes are updated only after every step has been processed.
            switch (ChangeType)
            {
                case ChangeType.StepRenamed:
                    task.Attributes.OnStepRenamed(Source.ToString(), Target.ToString());
                    break;
                case ChangeType.StepDeleted:
                    task.Attributes.OnStepDeleted(Source.ToString());
                    break;
            }

            // Task workflows follow the same pattern, but their warnings are attributed to the
            // task instead of a step.
            Workflow = task.Workflow;
            Count = Workflow.Count;
            WorkflowNumber = 1;
            for (int c = 0; c < Count; c++)
            {
                try
                {
                    CurrWorkflow = Workflow[c];
                    if (CurrWorkflow.IsDeleted) { continue; }
                    workflowDesignEngine.AutoCorrect(CurrWorkflow,
                                ChangeType, Source, Target);
                }
                catch (Exception ex)
                {
                    if (Warnings != null && !CurrWorkflow.Disabled)
                    {
                        Warnings.Add(new WorkflowValidationException(
                            task,
                            CurrWorkflow.WorkflowType,
                            WorkflowNumber - 1,
                            ex.Message,
                            false));
                    }
                }
                WorkflowNumber++;
            }

        }

        /// <summary>
        /// Runs a parameter upgrade over all workflows only when the running version is newer than
        /// the one the task was last validated on. The version is then updated, so a repeat call
        /// returns null. Callers must handle null as well as a list of warnings.
        /// </summary>
        public List<WorkflowValidationException> UpgradeParameters()
        {
            if (Utility.CurrentVersionLarger(task.Attributes.LastValidatedOnVersion))
            {
                List<WorkflowValidationException> Warnings = new List<WorkflowValidationException>();
                AutoCorrect(ChangeType.UpgradeParameters, "", "", ref Warnings);
                task.Attributes.UpdateVersion();
                return Warnings;
            }

            return null;
        }
        #endregion

        #region IDisposable Workflow
        /// <summary>
        /// Stops listening to the task and drops both references. TaskChanged subscribers are not
        /// cleared, but they receive nothing more, because no StepChange events arrive after this.
        /// </summary>
        public void Dispose()
        {
            if (task != null)
            {
                task.StepChange -= new StepChangeHandler(Task_StepChange);
                task = null;
            }
            workflowDesignEngine = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
