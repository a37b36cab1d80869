using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa;
using TelleRa.DotNet;
using TelleRa.AppRuntime;
using System.Drawing;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Represents a popup context menu that displays the selectable steps in a task.
    /// </summary>
    public class StepContextMenu : ContextMenuStrip
    {
        /// <summary>
        /// Represents a method that is called when a step in the menu is clicked.
        /// </summary>
        public delegate void StepClickedHandler(string StepName, bool NewStep);
        private StepClickedHandler em;
        private TelleRa.DotNet.Authoring.TaskDesigner task;
        private bool numericOnly;
        private StepPickerDropDown stepPicker;

        /// <summary>
        /// This event is raised when a step is chosen from the menu or a new step has been added.
        /// </summary>
        public event StepClickedHandler StepClicked
        {
            // Lock-free subscription: the combined delegate is swapped in with CompareExchange and
            // retried if another thread changed the field in between.
            add
            {
                StepClickedHandler handler2;
                StepClickedHandler em = this.em;
                do
                {
                    handler2 = em;
                    StepClickedHandler handler3 = (StepClickedHandler)Delegate.Combine(handler2, value);
                    em = System.Threading.Interlocked.CompareExchange<StepClickedHandler>(ref this.em, handler3, handler2);
                }
                while (em != handler2);
            }
            remove
            {
                StepClickedHandler handler2;
                StepClickedHandler em = this.em;
                do
                {
                    handler2 = em;
                    StepClickedHandler handler3 = (StepClickedHandler)Delegate.Remove(handler2, value);
                    em = System.Threading.Interlocked.CompareExchange<StepClickedHandler>(ref this.em, handler3, handler2);
                }
                while (em != handler2);
            }
        }
        /// <summary>
        /// Constructs a new <see cref="StepContextMenu"/> class and populates it with a list of valid steps.
        /// </summary>
        /// <param name="TargetTask">The task that you want to get a list of selectable steps from.</param>
        /// <param name="ShowOnlyNumericSteps">Whether to just show steps that have a numeric input mechanism.</param>
        public StepContextMenu(TelleRa.DotNet.Authoring.TaskDesigner TargetTask, bool ShowOnlyNumericSteps)
        {
            this.task = TargetTask;
            // This handler is detached in Dispose; without that the task would keep the menu
            // alive.
            this.task.TaskChanged += new TelleRa.DotNet.Authoring.StepChangeHandler(this.task_TaskChanged);
            this.numericOnly = ShowOnlyNumericSteps;
            this.ShowCheckMargin = false;
            this.ShowImageMargin = false;
            this.BackColor = SystemColors.Window;
            this.ForeColor = SystemColors.WindowText;
            this.LoadSteps();
        }

        void task_TaskChanged(TelleRa.DotNet.Authoring.LibraryStepChange ChangeType, TelleRa.DotNet.Authoring.LibraryStep ChangedStep, object OldData)
        {
            //if we are in the process of adding a new step ourselves, ignore
            if (InNewStep != null && InNewStep == (Control)this)
                return;
            if ((ChangeType == TelleRa.DotNet.Authoring.LibraryStepChange.StepDeleted) || (ChangeType == TelleRa.DotNet.Authoring.LibraryStepChange.StepAdded)
                || (ChangeType == TelleRa.DotNet.Authoring.LibraryStepChange.StepRenamed) ||
                (ChangeType == TelleRa.DotNet.Authoring.LibraryStepChange.InputMechanismChanged))
                this.LoadSteps();
        }

        /// <summary>
        /// Loads the list of valid steps.
        /// </summary>
        private void LoadSteps()
        {
            // Items are cleared here and rebuilt only by Populate, which runs when the menu is
            // shown with no items.
            this.Items.Clear();
            this.steps = new List<TelleRa.DotNet.Authoring.LibraryStep>();
            TelleRa.DotNet.Authoring.LibraryStepCollection steps = task.Task.LibrarySteps;
            foreach (TelleRa.DotNet.Authoring.LibraryStep step in steps)
            {
                ResultType rt = step.InputType;
                // Radio-button, process-code and ad hoc parts steps, and deleted steps, are never
                // offered for selection.
                if (rt != ResultType.RadioButtons &&
                    step.InputType != ResultType.ProcessCodeReset &&
                    rt != ResultType.ProcessCodeStep &&
                    rt != ResultType.AdHocPartsUsage &&
                    !step.IsDeleted)
                {
                    // With numericOnly set, only the numeric Integer, Double and Currency steps are
                    // kept.
                    if (!this.numericOnly ||
                        rt == ResultType.Double ||
                        rt == ResultType.Integer || rt == ResultType.Currency)
                    {
                        this.steps.Add(step);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.task != null)
                {
                    this.task.TaskChanged -= new TelleRa.DotNet.Authoring.StepChangeHandler(this.task_TaskChanged);
                    this.task = null;
                }
                if (this.steps != null)
                {
                    this.steps.Clear();
                    this.steps = null;
                }
                if (this.stepPicker != null)
                {
                    stepPicker.Dispose();
                    this.stepPicker = null;
                }
            }
            base.Dispose(disposing);
        }

        private void ContextMenuClick(object sender, EventArgs e)
        {
            try
            {
                // The clicked item's text is the step name, so menu item text must stay exactly
                // equal to StepName.
                if (em != null)
                    em(((ToolStripMenuItem)sender).Text, false);
            }
            catch { };
        }

        public void StepSelected(TelleRa.DotNet.Authoring.LibraryStep Step)
        {
            try
            {
                if (this.Visible)
                    this.Hide();

                // Exceptions from subscribers are swallowed here as in ContextMenuClick.
                if (em != null)
                {
                    em(Step.StepName, false);
                }
            }
            catch
            {
            }
        }


        private void NewStepClick(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    //if we already have a newstep click in process, kick out immediately
                    if (InNewStep != null)
                        return;

                    InNewStep = this;
                    TelleRa.DotNet.Authoring.LibraryStep ls = this.task.Task.LibrarySteps.Add();
                    // A step created from a numeric-only menu starts with an Integer input type so
                    // it qualifies for the list.
                    if (this.numericOnly)
                        ls.InputType = ResultType.Integer;
                    using (TelleRa.DotNet.Authoring.EditStepForm f = new TelleRa.DotNet.Authoring.EditStepForm(this.task,
                        ls, true, true, false, WorkflowControlFilterType.Step, null))
                    {
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            //figure out what we know about the step and return it
                            LoadSteps();
                            // Steps deleted in the dialog or turned into a process-code reset are
                            // not reported, because they can't be selected.
                            if (!ls.IsDeleted && ls.InputType != ResultType.ProcessCodeReset && em != null)
                                em(ls.StepName, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Err.ShowError(this, "An error has occurred while adding this new step: " + ex.Message, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                // Cleared in finally so an error or a cancelled dialog never leaves new-step
                // adding blocked for every menu.
                InNewStep = null;
            }
        }

        /// <summary>
        /// Returns the list of steps that this control will display.
        /// </summary>
        public List<TelleRa.DotNet.Authoring.LibraryStep> Steps
        {
            get
            {
                return this.steps;
            }
        }

        private void Populate()
        {
            if (this.Items.Count == 0)
            {
                //show a wait cursor while we build the list
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // The New Step entry is left out while any menu is adding a step, so the
                    // dialog can't be reopened from a nested menu.
                    if (InNewStep == null)
                    {
                        this.Items.Add("&New Step...", null, this.NewStepClick);
                        this.Items[this.Items.Count - 1].BackColor = SystemColors.Window;
                        this.Items[this.Items.Count - 1].ForeColor = Color.Blue;

                        if (this.steps.Count > 0)
                        {
                            this.Items.Add("-");
                            this.Items[this.Items.Count - 1].BackColor = SystemColors.Window;
                            this.Items[this.Items.Count - 1].ForeColor = SystemColors.WindowText;

                        }
                    }

                    
                    
                    // Above 25 steps the plain item list gives way to the hosted picker control;
                    // the picker is created once and reused.
                    if (this.steps.Count > 25)
                    {
                        if (this.stepPicker == null)
                        {
                            stepPicker = new StepPickerDropDown(this);
                            // The picker is at least 280 pixels wide, or as wide as the menu if
                            // that is wider.
                            stepPicker.Width = this.Width < 280 ? 280 : this.Width;
                            stepPicker.Margin = new Padding(1, 1, 1, 1);                            
                            stepPicker.Height = 280;
                        }

                        ToolStripControlHost item = new ToolStripControlHost(stepPicker);
                        item.Margin = new Padding(0, 0, 12, 2);
                        item.Dock = DockStyle.Fill;
                        this.Items.Add(item);
                        stepPicker.BeforeDropDown();
                    }
                    else
                    {
                        foreach (TelleRa.DotNet.Authoring.LibraryStep step in this.steps)
                        {
                            this.Items.Add(step.StepName, null, this.ContextMenuClick);
                        }
                    }
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Shows the popup menu which allows the user to select a step on the container you pass.
        /// </summary>
        /// <param name="TargetControl">The target button that the user will select the step from.</param>
        public void Show(Button TargetControl)
        {
            this.Populate();
            base.Show(TargetControl, new Point(0, TargetControl.Height + 1));
            // AfterDropDown runs only after the menu is on screen; BeforeDropDown was already
            // called while building the items.
            if (stepPicker != null)
                stepPicker.AfterDropDown();
        }

        /// <summary>
        /// Shows the popup menu which allows the user to select a step on the container you pass.
        /// </summary>
        /// <param name="TargetControl">The target button that the user will select the step from.</param>
        /// <param name="X">The x position relative to the target control of the menu.</param>
        /// <param name="Y">The y position relative to the target control of the menu.</param>
        public void Show(Control TargetControl, int X, int Y)
        {
            this.Populate();
            base.Show(TargetControl, X, Y);
            if (stepPicker != null)
                stepPicker.AfterDropDown();
        }

        /// <summary>
        /// Shows the popup menu which allows the user to select a step on the container you pass.
        /// </summary>
        /// <param name="TargetControl">The target button that the user will select the step from.</param>
        /// <param name="Position">The position of the menu.</param>
        public void Show(Control TargetControl, Point Position)
        {
            this.Populate();
            base.Show(TargetControl, Position);
            if (stepPicker != null)
                stepPicker.AfterDropDown();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Page Down and Page Up move the selection by 20 items, clamped to the first and last
            // item.
            if (e.KeyCode == Keys.Next || e.KeyCode == Keys.Prior)
            {
                int i=0;
                for(int x=0; x < this.Items.Count; x++)
                {
                    if(this.Items[x].Selected)
                    {
                        i = x;
                        break;
                    }
                }

                if (e.KeyCode == Keys.Next)
                    i += 20;
                else
                    i -= 20;

                if (i > this.Items.Count-1)
                    i = this.Items.Count - 1;
                if (i < 0)
                    i = 0;

                this.Items[i].Select();

                //shake the menu to get it to be highlighted
                if (e.KeyCode == Keys.Next)
                    SendKeys.SendWait("{UP}{DOWN}");
                else
                    SendKeys.SendWait("{DOWN}{UP}");
            }
        }

        static StepContextMenu()
        {
        }

        /// <summary>
        /// A flag to ensure that we don't try to add a new step while we are already adding a new step
        /// </summary>
        internal static Control InNewStep;
        private List<TelleRa.DotNet.Authoring.LibraryStep> steps;

    }

}
