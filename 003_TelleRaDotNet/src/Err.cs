using System;


using System.Windows.Forms;

using TelleRa.DotNet.Devices;

using TelleRa.DotNet.Database;

namespace TelleRa.DotNet
{
    /// <summary>
    /// General Error Handling Class.
    /// </summary>
    public class Err
    {



        private delegate DialogResult AskQuestionHandler(System.Windows.Forms.Form owner, string txt, MessageBoxButtons Buttons, string Title, string WebLinkLabel, string WebLinkTargetURL);

        /// <summary>
        /// When called from a worker thread, the call re-runs synchronously on the owner's UI
        /// thread so the dialog result can be returned. A non-DialogResult result is mapped to
        /// Cancel.
        /// </summary>
        public static DialogResult AskQuestion(System.Windows.Forms.Form owner, string txt, MessageBoxButtons Buttons, string Title = "TelleRa", string WebLinkLabel = null, string WebLinkTargetURL = null)
        {
            if ((owner != null) && (owner.InvokeRequired))
            {
                object result = owner.Invoke(new AskQuestionHandler(AskQuestion), new object[] { owner, txt, Buttons, Title, WebLinkLabel, WebLinkTargetURL });
                if (result is DialogResult) return (DialogResult)result;
                else return (DialogResult.Cancel);
            }
            else
            {
                return (MFMessageBox.ShowDialog(owner, txt, Buttons, System.Windows.Forms.MessageBoxIcon.Question, Title, null, null, null, WebLinkLabel, WebLinkTargetURL));

            }
        }



        public static void ShowError(System.Windows.Forms.Form Owner, string Message)
        {
            Err.ShowError(Owner, Message, System.Windows.Forms.MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
        }


        public static void ShowError(System.Windows.Forms.Form Owner, Exception ee, System.Windows.Forms.MessageBoxIcon Icon)
        {
            string txt = ee.Message;
            if (ee.InnerException != null) txt = txt + "\r\n" + ee.InnerException.Message;
            Err.ShowError(Owner, txt, Icon, "TelleRa", null, null, "&Don't tell me this again");

        }


        /// <summary>
        /// Resolves the form that contains the control. If it cannot be resolved, the dialog is
        /// shown with no owner rather than failing.
        /// </summary>
        public static void ShowError(System.Windows.Forms.Control owner, string txt, System.Windows.Forms.MessageBoxIcon Icon)
        {
            System.Windows.Forms.Form f = null;

            try
            {
                if (owner != null) f = owner.FindForm();
            }
            catch { }

            Err.ShowError(f, txt, Icon, "TelleRa", null, null, "&Don't tell me this again");
        }


        private delegate void ShowErrorHandler(System.Windows.Forms.Form owner, string txt, System.Windows.Forms.MessageBoxIcon Icon, string Title, string DisableMessageID, TelleRa.DotNet.Database.DBConnection UserConnection, string DisableMessageText);

        /// <summary>
        /// Shows an error message but includes a prompt to enable the end-user to disable the error message for the future.
        /// </summary>
        /// <param name="owner">The form that owns this error.</param>
        /// <param name="txt">The primary text that should be included in this error</param>
        /// <param name="Icon">The icon that should be displayed with the error</param>
        /// <param name="Title">The title of the message box</param>
        /// <param name="DisableWarningID">A string providing a unique id for this warning (or null if it can't be ignored)</param>
        /// <param name="UserConnection">Database connection for the end-user</param>
        /// <param name="DisableWarningMessage">Text to inform the user that further messages of this type are not shown.  If null, then the default is "Don't tell me this again"</param>
        public static void ShowError(System.Windows.Forms.Form owner, string txt, System.Windows.Forms.MessageBoxIcon Icon, string Title = "TelleRa", string DisableWarningID = null, DBConnection UserConnection = null, string DisableWarningMessage = "&Don't tell me this again")
        {
            // From a worker thread this only queues the dialog with BeginInvoke and returns at
            // once, so the caller does not wait for the user.
            if ((owner != null) && (owner.InvokeRequired))
            {
                owner.BeginInvoke(new ShowErrorHandler(Err.ShowError), new object[] { owner, txt, Icon, Title, DisableWarningID, UserConnection, DisableWarningMessage });

                return;
            }

            try
            {
                MFMessageBox.ShowDialog(owner, txt, MessageBoxButtons.OK, Icon, Title, DisableWarningID, UserConnection, DisableWarningMessage);
            }
            catch
            {
                // Falls back to a plain message box when the custom dialog throws, so the error
                // text is still shown; the option to hide the message is lost in this path.
                System.Windows.Forms.MessageBox.Show(owner, txt, Title, System.Windows.Forms.MessageBoxButtons.OK, Icon);
            }


        }


    }
}
