/*
 * Edits the settings of a workflow URL operation: opening a browser, a GET request, or a POST/PUT
 * that sends a step's data. The constructor decodes the settings from the workflow's parameter
 * bytes into a URLOperationConfig and copies them onto the controls; EnableControls then shows
 * only the controls that apply to the chosen radio button. When OK is clicked, RealizeChanges
 * validates the controls and builds a fresh config, which it writes back to the workflow as bytes.
 * Each validation failure throws an Exception whose message goes to the user, and the dialog stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Workflow
{
    public partial class frmURLOperationConfigure : Form
    {
        private LibraryWorkflow workflow;
        private URLOperationConfig config;
        /// <summary>
        /// True only while RefreshScreen loads the controls, so cmbSendContent_SelectedIndexChanged
        /// does not replace the saved content type with one guessed from the step.
        /// </summary>
        private bool inRefresh = false;

        public frmURLOperationConfigure(LibraryWorkflow Workflow)
        {
            InitializeComponent();
            workflow = Workflow;
            config = URLOperationConfig.GetConfig(workflow.Parameters);
            // RefreshScreen must run before EnableControls, because visibility and row sizing are
            // decided from the radio buttons that RefreshScreen checks.
            RefreshScreen();
            EnableControls();
        }

        private void RefreshScreen()
        {
            try
            {
                inRefresh = true;

                if (config.Operation == URLOperationConfig.Operations.OpenBrowser)
                {
                    radioOpenBrowser.Checked = true;
                }
                else if (config.Operation == URLOperationConfig.Operations.GetURL)
                {
                    radioMakeGETRequest.Checked = true;
                }
                else
                {
                    // POST/PUT
                    radioMakePOSTRequest.Checked = true;
                }
                // PUT has no radio button of its own, so it is shown as a "PUT:" prefix on the
                // URL, and RealizeChanges strips it off again. For example, a URLPUT config with
                // URL "/items/7" appears as "PUT:/items/7".
                string url = config.URL;
                if (config.Operation == URLOperationConfig.Operations.URLPUT)
                    url = "PUT:" + url;

                ccURL.Bind(url, workflow.DBConnection, workflow.TaskDesigner, false);
                chkResponse.Checked = config.ReturnResponse;
                cmbResponseStep.Bind(workflow.TaskDesigner, new ResultType[] {ResultType.String, ResultType.Photo, ResultType.StepData}, null);
                if (config.ReturnResponse == true)
                {
                    cmbResponseStep.StepName = config.ResponseStep;
                }
                chkOpenNewWindow.Checked = config.OpenInNewWindow;
                cmbContentType.Items.Add(new ListEntry<string>("Binary Data (application/octet-stream)", "application/octet-stream"));
                cmbContentType.Items.Add(new ListEntry<string>("Plain Text (text/plain)", "text/plain"));
                cmbContentType.Items.Add(new ListEntry<string>("HTML Text (text/html)", "text/html"));
                cmbContentType.Items.Add(new ListEntry<string>("XML Text (text/xml)", "text/xml"));
                cmbContentType.Items.Add(new ListEntry<string>("JSON (application/json)", "application/json"));
                cmbContentType.Items.Add(new ListEntry<string>("PNG Image Data (image/png)", "image/png"));
                cmbContentType.Items.Add(new ListEntry<string>("JPG/JPEG Image Data (image/jpeg)", "image/jpeg"));
                // The comparison treats every operation at or above URLPOST as one that sends
                // content, so a saved content type is only restored for POST/PUT.
                if ((config.ContentType.Length > 0) && (config.Operation >= URLOperationConfig.Operations.URLPOST))
                {
                    // Clears any selection first, so a miss in SelectItemInCombo can be detected.
                    // If a value such as "text/csv" matches no list entry, it is typed into the
                    // editable combo instead.
                    cmbContentType.SelectedIndex = -1;
                    ListEntry<string>.SelectItemInCombo(cmbContentType, config.ContentType, false);
                    if (cmbContentType.SelectedIndex == -1)
                    {
                        cmbContentType.Text = config.ContentType;
                    }
                }
                // The second array names step result types this combo does not offer as a data
                // source.
                cmbSendContent.Bind(workflow.TaskDesigner, null, new ResultType[] {ResultType.Label, ResultType.Container, ResultType.Action, ResultType.Null});
                if (config.Operation >= URLOperationConfig.Operations.URLPOST)
                {
                    cmbSendContent.StepName = config.SendContentStep;
                }

                // There are four columns: a zero-width hidden column, the header name (150), the
                // header value (96), and a delete-button column a quarter of the DPI width wide.
                // The editors added below use the same column indexes 1 to 3.
                gridHeaders.ColumnSetup = new InfoGridColumns(new string[] {null, "Header Name", "Header Value", ""}, new int[] { 0, 150, 96, Convert.ToInt32(UI.CurrentDPI.Width * 0.25)}, new bool[] { false, true, true, true });
                gridHeaders.ExtendedColumn = 2;
                gridHeaders.AllowAddNewRow = true;
                gridHeaders.AllowDeleteWithKeyboard = false;
                gridHeaders.AddEditor(1, new GridTextColumnEditor(false));
                gridHeaders.AddEditor(2, new GridTextColumnEditor(false));
                gridHeaders.AddEditor(3, new GridColumnDeleteButton());
                Dictionary<string, string> headers = config.CustomHeaders;

                // Saved headers are only loaded for GET, POST and PUT, and only when at least one
                // exists. Each dictionary entry becomes one grid row in the same four-column
                // shape.
                if ((config.Operation >= URLOperationConfig.Operations.GetURL) &&
                    (headers.Count > 0))
                {
                    List<object[]> gridData = new List<object[]>();
                    foreach (string headerName in headers.Keys)
                    {
                        gridData.Add(new object[] { null, headerName, headers[headerName], null });
                    }
                    gridHeaders.ChangeData(gridData);
                }
            }
            finally
            {
                inRefresh = false;
            }
        }

        /// <summary>
        /// Called from the constructor and whenever the browser or GET radio button changes.
        /// Switching to POST unchecks one of those, so it reaches this method too.
        /// </summary>
        private void EnableControls()
        {
            chkResponse.Visible = (radioMakeGETRequest.Checked || radioMakePOSTRequest.Checked);
            cmbResponseStep.Visible = (radioMakeGETRequest.Checked || radioMakePOSTRequest.Checked);
            chkOpenNewWindow.Visible = (radioOpenBrowser.Checked);

            lblSendContent.Visible = (radioMakePOSTRequest.Checked);
            cmbSendContent.Visible = (radioMakePOSTRequest.Checked);
            lblContentType.Visible = (radioMakePOSTRequest.Checked);
            cmbContentType.Visible = (radioMakePOSTRequest.Checked);

            sectionHeaders.Visible = (radioMakePOSTRequest.Checked || radioMakeGETRequest.Checked);
            gridHeaders.Visible = (radioMakePOSTRequest.Checked || radioMakeGETRequest.Checked);

            // Adjust height percentage
            if (radioMakePOSTRequest.Checked)
            {
                tableLayoutPanel2.RowStyles[4].SizeType = SizeType.AutoSize; // Downsize the command box.
                // At a DPI height of 96 this gives 0.75 × 96 = 72 pixels.
                ccURL.Height = Convert.ToInt32(UI.CurrentDPI.Height * 0.75); // Give it absolute height again.
                tableLayoutPanel2.RowStyles[8].SizeType = SizeType.Percent; // Upsize the headers list.
            }
            else if (radioMakeGETRequest.Checked)
            {
                tableLayoutPanel2.RowStyles[4].SizeType = SizeType.AutoSize; // Downsize the command box.
                ccURL.Height = Convert.ToInt32(UI.CurrentDPI.Height * 0.75); // Give it absolute height again.
                tableLayoutPanel2.RowStyles[8].SizeType = SizeType.Percent; // Upsize the headers list.
            }
            else
            {
                tableLayoutPanel2.RowStyles[4].SizeType = SizeType.Percent; // Upsize the command box.
                tableLayoutPanel2.RowStyles[8].SizeType = SizeType.AutoSize; // Downsize the headers list.
            }
        }

        private void radioOpenBrowser_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        /// <summary>
        /// Builds the config from scratch, starting from GetConfig(null), rather than editing the
        /// loaded one. Fields belonging to other operations therefore keep whatever values
        /// GetConfig(null) gives them. Parameters is only written on the last line, so any throw
        /// leaves the workflow unchanged.
        /// </summary>
        private void RealizeChanges()
        {
            URLOperationConfig newConfig = URLOperationConfig.GetConfig(null);

            // Only the length is checked, so a URL made only of spaces passes.
            if (ccURL.SQL.Length == 0)
            {
                throw new Exception("Please enter the URL on which to perform the operation.");
            }

            if (radioOpenBrowser.Checked)
            {
                newConfig.Operation = URLOperationConfig.Operations.OpenBrowser;
                newConfig.URL = ccURL.SQL;
                newConfig.OpenInNewWindow = chkOpenNewWindow.Checked;
            }
            else if (radioMakeGETRequest.Checked)
            {
                newConfig.Operation = URLOperationConfig.Operations.GetURL;
                newConfig.URL = ccURL.SQL;
                // Save Response value if needed
                if ((chkResponse.Checked == true) &&
                    (cmbResponseStep.StepName == null))
                {
                    throw new Exception("Choose the step to receive the response.");
                }
                newConfig.ReturnResponse = chkResponse.Checked;
                if (chkResponse.Checked)
                {
                    newConfig.ResponseStep = cmbResponseStep.StepName;
                }

                // Save header value if needed
                Dictionary<string, string> headerDictionary = new Dictionary<string, string>();
                // The loop stops one short of TotalRows, so the final grid row is never read or
                // validated.
                int maxRows = gridHeaders.TotalRows - 1;
                for (int loop = 0; loop < maxRows; loop++)
                {
                    object[] rowData = gridHeaders.GetRowDataAt(loop);
                    string headerName = (rowData[1] == null) ? "" : rowData[1].ToString();
                    string headerValue = (rowData[2] == null) ? "" : rowData[2].ToString();
                    if ((headerName.Trim().Length == 0) ||
                        (headerValue.Trim().Length == 0))
                    {
                        // Row numbers in the message are 1-based, so the first grid row is
                        // reported as row 1.
                        throw new Exception("Custom header information on row " + (loop + 1).ToString() + " is invalid.  Both the name and value of the header must be specified.");
                    }
                    // Assigning by key means a repeated header name keeps the value from the later
                    // row.
                    headerDictionary[headerName] = headerValue;
                }
                newConfig.CustomHeaders = headerDictionary;
            }
            else if (radioMakePOSTRequest.Checked)
            {
                string url = ccURL.SQL;
                newConfig.Operation = URLOperationConfig.Operations.URLPOST;
                // Recognises the prefix written by RefreshScreen; the check is case-sensitive. For
                // example, "PUT:/items/7" gives URLPUT with URL "/items/7", while "put:/items/7"
                // stays URLPOST with the prefix left in the URL.
                if (url.StartsWith("PUT:"))
                {
                    newConfig.Operation = URLOperationConfig.Operations.URLPUT;
                    url = url.Substring(4, url.Length - 4);
                }
                else
                {
                    newConfig.Operation = URLOperationConfig.Operations.URLPOST;
                }
                newConfig.URL = url;

                // Save Send Content Step
                if (cmbSendContent.StepName == null)
                {
                    throw new Exception("Choose the step containing the data to send.");
                }
                newConfig.SendContentStep = cmbSendContent.StepName;

                // Save Content Type
                string contentType = null;
                // A SelectedIndex of -1 means the user typed a value rather than picking a list
                // entry, so the raw text is used.
                if (cmbContentType.SelectedIndex == -1)
                {
                    contentType = cmbContentType.Text;
                }
                else
                {
                    contentType = ((ListEntry<string>)cmbContentType.SelectedItem).Value;
                }

                // The only check is that the value is non-blank and contains a slash. It is stored
                // trimmed and lowercased, so " Text/CSV " is saved as "text/csv".
                if ((contentType.Trim().Length == 0) ||
                    (contentType.IndexOf("/") == -1))
                {
                    throw new Exception("The content type must be specified as a standard HTTP MIME type.");
                }
                newConfig.ContentType = contentType.Trim().ToLower();

                // Save header value if needed
                Dictionary<string, string> headerDictionary = new Dictionary<string, string>();
                int maxRows = gridHeaders.TotalRows - 1;
                for (int loop = 0; loop < maxRows; loop++)
                {
                    object[] rowData = gridHeaders.GetRowDataAt(loop);
                    string headerName = (rowData[1] == null) ? "" : rowData[1].ToString();
                    string headerValue = (rowData[2] == null) ? "" : rowData[2].ToString();
                    if ((headerName.Trim().Length == 0) ||
                        (headerValue.Trim().Length == 0))
                    {
                        throw new Exception("Custom header information on row " + (loop + 1).ToString() + " is invalid.  Both the name and value of the header must be specified.");
                    }
                    headerDictionary[headerName] = headerValue;
                }
                newConfig.CustomHeaders = headerDictionary;

                // Save Response value if needed
                newConfig.ReturnResponse = chkResponse.Checked;
                if (chkResponse.Checked)
                {
                    newConfig.ResponseStep = cmbResponseStep.StepName;
                }
            }
            // The new config replaces the workflow's parameters only after every check above has
            // passed.
            workflow.Parameters = newConfig.SaveToBytes();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Any validation Exception thrown here skips setting DialogResult, so the form
                // stays open with the user's input intact.
                RealizeChanges();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception err)
            {
                Err.ShowError(this, err.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Suggests a content type from the input type of the chosen step, for example a Photo step
        /// selects "image/png".
        /// </summary>
        private void cmbSendContent_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inRefresh == true)
                return;

            string contentType = null;
            // Returns when no step is chosen, so the content type is left unchanged.
            if (cmbSendContent.StepName == null)
                return;

            try
            {
                // The indexer lookup may throw for a step name it lacks. The catch below swallows
                // that and any other exception, so choosing a step never shows an error.
                ResultType inputType = workflow.TaskDesigner.Task.LibrarySteps[cmbSendContent.StepName].InputType;
                switch (inputType)
                {
                    case ResultType.String:
                    case ResultType.AppEvent:
                    case ResultType.Any:
                    case ResultType.DateTime:
                    case ResultType.DropDownList:
                    case ResultType.Integer:
                        contentType = "text/plain";
                        break;
                    case ResultType.PNGImage:
                    case ResultType.Photo:
                    case ResultType.ScreenShot:
                        contentType = "image/png";
                        break;
                    case ResultType.Blob:
                    case ResultType.GeoCodeResult:
                    case ResultType.Playlist:
                    case ResultType.StepData:
                        contentType = "application/octet-stream";
                        break;
                    // For these types, and for any type not listed in the switch, contentType
                    // stays null and is passed as such to SelectItemInCombo.
                    case ResultType.NVPList:
                    case ResultType.Sound:
                        contentType = null;
                        break;
                }

                ListEntry<string>.SelectItemInCombo(cmbContentType, contentType, false);
            }
            catch
            {
                // Do nothing...
            }
        }
    }
}
