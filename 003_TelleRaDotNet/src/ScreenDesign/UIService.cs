/*
 * Connects designer components to the screen designer window through the IUIService interface.
 * Dialogs and message boxes are owned by the frmScreenDesigner given to the constructor. Errors go
 * through Err.ShowError with a "Piped error: " prefix. Styles exposes a hashtable seeded with a
 * dialog font and a highlight color.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TelleRa.DotNet.ScreenDesign
{
    public class UIService : IUIService, IDisposable {
        public UIService(frmScreenDesigner mainForm) {
            this.mainForm = mainForm;
            // Seeds the two style keys, "DialogFont" (Segoe UI, 9 point, regular) and
            // "HighlightColor", which designers can look up through Styles.
            styles = new System.Collections.Hashtable();
            styles.Add("DialogFont", new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Regular));
            styles.Add("HighlightColor", System.Drawing.Color.FromArgb(255, 251, 233));
        }

        private frmScreenDesigner mainForm;
        private System.Collections.Hashtable styles;

        #region IUIService Members

        /// <summary>
        /// Component editors are never offered: this returns false and ShowComponentEditor returns
        /// false as well.
        /// </summary>
        public bool CanShowComponentEditor(object component) {
            return false;
        }

        public IWin32Window GetDialogOwnerWindow() {
            return mainForm;
        }

        public void SetUIDirty() {}

        public bool ShowComponentEditor(object component, IWin32Window parent) {
            return false;
        }

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog(mainForm);
        }

        public void ShowError(Exception ex, string message)
        {
			Err.ShowError(mainForm, "Piped error: " + message + "\r\n\r\n" + ex.ToString());
        }

        public void ShowError(Exception ex)
        {
			Err.ShowError(mainForm, "Piped error: " + ex.ToString());
        }

        public void ShowError(string message)
        {
			Err.ShowError(mainForm, "Piped error: " + message);
        }

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            // Only this overload returns the user's button choice, using a standard message box
            // with an information icon.
            return MessageBox.Show(mainForm, message, caption, buttons, MessageBoxIcon.Information);
        }

        public void ShowMessage(string message, string caption)
        {
          	// Passes the caption and a "&Don't tell me this again" option to Err.ShowError with no
          	// icon, unlike the one-argument overload.
          	Err.ShowError(mainForm, message, MessageBoxIcon.None, caption, null, null, "&Don't tell me this again");
        }

        public void ShowMessage(string message)
        {
			Err.ShowError(mainForm, message);
        }

        public bool ShowToolWindow(Guid toolWindow) {
            return false;
        }

        public System.Collections.IDictionary Styles {
            get { return styles; }
        }

        #endregion

        public void Dispose() {
            mainForm = null;
            styles = null;
        }
    }
}
