/*
 * A small dialog that edits a step's name and default prompt. The constructor loads an existing
 * step's values. The OK handler validates the input, creates a step in the task's list only if
 * none was given, writes both fields and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Names a property controller step: a new one (Step null) is added to the app on OK, an
    /// existing one is renamed. The step name actually given (made valid and unique by the
    /// step) is in PropertyChangeStepName.
    /// </summary>
    public class EditPropertyChangeStepForm : Form
    {
        private LibraryTask task;
        private LibraryStep step;
        private string propertyChangeStepName;

        private TextBox txtName;
        private TextBox txtPrompt;
        private Button btnOK;
        private Button btnCancel;

        public EditPropertyChangeStepForm(LibraryTask Task, LibraryStep Step)
        {
            InitializeComponent();
            task = Task;
            step = Step;
            // With no step, both boxes start empty.
            if (step != null)
            {
                txtName.Text = step.StepName;
                txtPrompt.Text = step.DefaultPrompt;
            }
        }

        public string PropertyChangeStepName
        {
            get { return propertyChangeStepName; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Checked before any step is created, so a blank name leaves the task unchanged.
            if (txtName.Text.Trim().Length == 0)
            {
                Err.ShowError(this, "Please enter a name for the property controller.");
                return;
            }
            if (task == null)
            {
                Err.ShowError(this, "There is no app to add the property controller to.");
                return;
            }
            if (step == null)
            {
                // Created only here, so cancelling never adds a step to the task.
                step = task.LibrarySteps.Add();
                step.InputType = TelleRa.AppRuntime.ResultType.PropertyController;
            }
            step.StepName = txtName.Text.Trim();
            step.DefaultPrompt = txtPrompt.Text;
            // Read back from the step rather than from the text box.
            propertyChangeStepName = step.StepName;
            // Closes the modal dialog with OK; Cancel closes through its button's DialogResult and
            // never runs this handler.
            DialogResult = DialogResult.OK;
        }

        private void EditPropertyChangeStepForm_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void InitializeComponent()
        {
            this.txtName = new TextBox();
            this.txtPrompt = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            Label lblName = new Label();
            lblName.Text = "Step &name:";
            lblName.BackColor = Color.Transparent;
            lblName.SetBounds(12, 14, 90, 20);
            this.txtName.SetBounds(110, 12, 220, 22);
            this.txtName.Name = "txtName";
            Label lblPrompt = new Label();
            lblPrompt.Text = "&Description:";
            lblPrompt.BackColor = Color.Transparent;
            lblPrompt.SetBounds(12, 42, 90, 20);
            this.txtPrompt.SetBounds(110, 40, 220, 22);
            this.txtPrompt.Name = "txtPrompt";

            this.btnOK.Text = "OK";
            this.btnOK.SetBounds(164, 74, 80, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(250, 74, 80, 25);

            this.Controls.AddRange(new Control[] { lblName, this.txtName, lblPrompt, this.txtPrompt, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(342, 111);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Property Controller";
            this.Paint += new PaintEventHandler(this.EditPropertyChangeStepForm_Paint);
            this.ResumeLayout(false);
        }
    }
}
