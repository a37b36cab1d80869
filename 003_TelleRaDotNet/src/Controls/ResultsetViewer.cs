/*
 * A Windows Forms control that shows one resultset's details and the value stored for each step.
 * Bind keeps the resultset and connection, reads the creator's name and task info from the
 * database only when the resultset's master DBID matches the connection's, then calls
 * RefreshScreen to fill the labels and grid. The grid's draw, sort and double-click handlers all
 * read the row arrays RefreshScreen builds, where element 1 is the step name and element 2 the
 * ResultValue or null. The checkbox and AllowShowAllSteps rebuild the screen only once a resultset
 * is bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
    public class ResultsetViewer : UserControl
    {

        #region Instance Variables

        /// <summary>
        /// Null until Bind runs; the checkbox and property handlers test it before refreshing.
        /// </summary>
        private Resultset resultset = null;
        /// <summary>
        /// Null when the resultset comes from another database or loading failed; RefreshScreen
        /// then lists only answered steps and hides the checkbox.
        /// </summary>
        private TaskInfo taskInfo = null;
        /// <summary>
        /// Empty when the databases differ, so the Created By label ends after the user id.
        /// </summary>
        private string userName = null;
        /// <summary>
        /// Kept so the inspect dialog opened on double-click can use the same connection.
        /// </summary>
        private DBConnection userConnection = null;
        private bool allowShowAllSteps = true;

        #endregion

        #region Initializer and Clean Up

        public ResultsetViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases designer components and drops the bound resultset, connection and task info in
        /// the same branch.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                userConnection = null;
                resultset = null;
                taskInfo = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both arguments are dereferenced, so neither may be null; calling again replaces the
        /// previous binding and redraws.
        /// </summary>
        public void Bind(Resultset Resultset, DBConnection Connection)
        {
            resultset = Resultset;
            userConnection = Connection;

            // When the DBIDs differ, the user id and task id would be looked up in the wrong
            // database, so the lookups are skipped and the raw server DBID is shown instead.
            if (resultset.MasterDBID != Connection.DBID)
            {
                // Don't check these values.  They won't be in the other DB
                lblWrongMasterDBID.Visible = true;
                lblMasterDBID.Visible = true;
                txtMasterDBID.Visible = true;
                userName = "";
                taskInfo = null;
            }
            else
            {
                // Get additional info from DB
                lblWrongMasterDBID.Visible = false;
                lblMasterDBID.Visible = false;
                txtMasterDBID.Visible = false;

                // Serializes these two lookups with any other code that locks the same connection
                // object.
                lock (Connection)
                {
                    // A missing user row gives a null result, shown as a placeholder instead of
                    // failing.
                    object user = Connection.ExecuteSingleValue("SELECT NAME FROM MF_USER WHERE ID=" + resultset.UserID, (MFDBValues)null, true);
                    userName = (user == null ? "(Unknown user id)" : user.ToString());

                    // Don't show error if this fails
                    taskInfo = null;
                    // A failure here only leaves taskInfo null, which switches the grid to
                    // answered-steps-only mode.
                    try
                    {
                        taskInfo = new TaskInfo(Connection, resultset.ScheduledTaskID, true);
                    }
                    catch { }
                }
            }

            RefreshScreen();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds every label and the grid from the fields; any exception becomes a warning box,
        /// and the cursor is restored in finally whatever happens.
        /// </summary>
        private void RefreshScreen()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Resultset Info
                lblSessionID.Text = resultset.SessionID;

                string appInfo = "App ID " + resultset.ScheduledTaskID + ", Version " + resultset.ScheduledTaskVersion + ": ";
                appInfo += (taskInfo == null ? "(App not available)" : taskInfo.TaskName);
                lblAppInfo.Text = appInfo;
                lblCreatedBy.Text = "User ID " + resultset.UserID + ": " + userName;
                txtMasterDBID.Text = resultset.MasterDBID;
                lblSize.Text = UI.BytesToText(resultset.SizeInBytes);

                // Joins URLs with CRLF and trims the final two characters; for a and b the text
                // grows to a, CRLF, b, CRLF and ends as a, CRLF, b. A null or empty list leaves an
                // empty string.
                string destURLs = "";
                if (resultset.SyncURLs != null)
                {
                    foreach (string url in resultset.SyncURLs)
                    {
                        destURLs += url + "\r\n";
                    }
                    if (destURLs.Length > 0)
                    {
                        destURLs = destURLs.Substring(0, destURLs.Length - 2);
                    }
                }
                txtServerURLs.Text = destURLs;

                string resultsetCreated = resultset.SaveDate.ToLocalTime().ToString();
                // Convert.ToInt32 rounds the elapsed seconds, so 0.4 s becomes 0 and reads as less
                // than one second; a save date in the future gives a negative count and lands in
                // the same branch. 90 s goes to SecondsToText.
                int secondsAgo = Convert.ToInt32(DateTime.Now.Subtract(resultset.SaveDate.ToLocalTime()).TotalSeconds);
                if (secondsAgo < 1)
                {
                    resultsetCreated += " (less than 1 second ago)";
                }
                else if (secondsAgo == 1)
                {
                    resultsetCreated += " (1 second ago)";
                }
                else
                {
                    resultsetCreated += " (" + UI.SecondsToText(secondsAgo, true) + " ago)";
                }
                lblResultsetCreated.Text = resultsetCreated;

                // Step Values
                chkShowAllSteps.Visible = (allowShowAllSteps && taskInfo != null);
                // Used only in the fallback branch when no task info is loaded.
                string[] answeredSteps = resultset.StepsWithResults;
                List<object[]> rows = new List<object[]>();
                // With task info, steps appear in task order, steps that can't store data are
                // skipped, and unanswered ones appear only when the checkbox is checked. Example:
                // 5 steps, 3 able to store data, 1 answered gives 1 row unchecked and 3 rows
                // checked.
                if (taskInfo != null)
                {
                    uint stepCount = (uint)taskInfo.StepCount;
                    for (uint i = 0; i < stepCount; i++)
                    {
                        string stepName = taskInfo.GetStepName(i);
                        if (taskInfo.CanStepStoreData(stepName))
                        {
                            bool answered = resultset.HasResultForStep(stepName);
                            if (chkShowAllSteps.Checked || answered)
                            {
                                // Element 0 stays null; the handlers below index elements 1 and 2,
                                // so this layout must not change.
                                rows.Add(new object[] { null, stepName, 
                                    (answered ? resultset.GetResultValue(stepName) : null)});
                            }
                        }
                    }
                }
                else
                {
                    foreach (string stepName in answeredSteps)
                    {
                        rows.Add(new object[] { null, stepName, 
                            resultset.GetResultValue(stepName)});
                    }
                }
                gridStepValues.ChangeData(rows);
                gridStepValues.AutoSizeColumn(1, 0.50, 2, false);

            }
            catch (Exception ex)
            {
                Err.ShowError(this, "Error displaying resultset information: " + ex.Message,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        #endregion

        #region Event Handlers

        private void chkShowAllSteps_CheckedChanged(object sender, EventArgs e)
        {
            if (resultset != null)
            {
                RefreshScreen();
            }
        }

        /// <summary>
        /// Only data cells in columns 1 and 2 are drawn here; row 0 and column 0 return false
        /// before any drawing. Grid row numbers are one higher than data indexes because row 0 is
        /// the header.
        /// </summary>
        private bool gridStepValues_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col,
            Rectangle DisplayRectangle, bool Fixed)
        {
            if (Row < 1 || Col < 1)
            {
                return false;
            }

            // Prepare Drawing
            object[] rowData = gridStepValues.GetRowDataAt(Row - 1);
            string stepName = (string)rowData[1];
            ResultValue resVal = (ResultValue)rowData[2];

            InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Grid.BackColor,
                Grid.FixedBackColorStart, Grid.FixedBackColorEnd);

            // Draw Contents
            if (Col == 1)
            {
                Color overrideColor = Grid.ForeColor;
                // Step names without a synced result are drawn in the secondary text color.
                if (!resultset.HasResultForStep(stepName))
                {
                    overrideColor = GraphicCache.SecondaryTextColor;
                }
                Graphics.DrawString(stepName, Grid.Font, GraphicCache.GetBrush(overrideColor), 
                    DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
            }
            else if (Col == 2)
            {
                if (resVal != null)
                {
                    // Step attributes are passed only when the loaded task still defines the step;
                    // otherwise null.
                    AuthoringUtility.DrawResultValue(Graphics, Grid.ForeColor, Grid.Font, DisplayRectangle, resVal,
                        (taskInfo != null && taskInfo.HasStepName(stepName) ? taskInfo.GetStepAttributes(stepName) : null));
                }
            }

            InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, Grid.ShowHorizontalGridLines,
                Grid.ShowVerticalGridLines, Grid.GridLineColor, Grid.GridLineFixedColor);

            return true;
        }

        /// <summary>
        /// Other columns fall through to the grid's own sort.
        /// </summary>
        private void gridStepValues_BeforeColumnSort(InfoGrid Grid, int Column, bool Descending, ref bool Cancel)
        {
            // Can't handle ResultValue class, so sort using the display value
            if (Column == 2)
            {
                // Cancels the built-in sort and supplies one key per row in row order, with
                // ResultValues turned into their text and nulls kept as null.
                Cancel = true;
                List<object> sortObjects = new List<object>();
                for (int i = 0; i < gridStepValues.TotalRows; i++)
                {
                    object val = gridStepValues.GetRowDataAt(i)[2];
                    if (val is ResultValue)
                    {
                        val = val.ToString();
                    }
                    sortObjects.Add(val);
                }
                gridStepValues.SortItems(sortObjects.ToArray(), Descending);
            }
        }

        /// <summary>
        /// Opens the inspector for the double-clicked step's value.
        /// </summary>
        private void gridStepValues_DoubleClick(object sender, EventArgs e)
        {
            // Inspect step value
            Point clientPos = gridStepValues.PointToClient(Cursor.Position);
            Point cell = gridStepValues.HitTest(clientPos.X, clientPos.Y);
            // HitTest row 0 is the header, so only rows above 0 map to data at cell.Y - 1.
            if (cell.Y > 0)
            {
                string stepName = (string)gridStepValues.GetRowDataAt(cell.Y - 1)[1];
                object value = null;
                // Null when the control isn't hosted directly in a Form.
                Form parentForm = (this.TopLevelControl is Form ? (Form)this.TopLevelControl : null);

                // Rows for unanswered steps have no value to inspect, so a message is shown
                // instead.
                if (resultset.HasResultForStep(stepName))
                {
                    value = resultset.GetResultValue(stepName).GetValueAsObject();
                    frmInspectStepValue.ShowStepValue(parentForm, stepName, value, userConnection);
                }
                else
                {
                    Err.ShowError(parentForm, "This step doesn't have a result that was synced back from the client.",
                        MessageBoxIcon.Asterisk, "TelleRa", null, null, "&Don't tell me this again");
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Once bound, a change reruns RefreshScreen so visibility also considers task info; before
        /// binding, visibility follows the flag alone.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(true)]
        public bool AllowShowAllSteps
        {
            get
            {
                return allowShowAllSteps;
            }
            set
            {
                if (allowShowAllSteps != value)
                {
                    allowShowAllSteps = value;
                    if (resultset != null)
                    {
                        RefreshScreen();
                    }
                    else
                    {
                        chkShowAllSteps.Visible = allowShowAllSteps;
                    }
                }
            }
        }

        /// <summary>
        /// Setting a different value raises CheckedChanged, which refreshes only when a resultset
        /// is bound.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(false)]
        public bool ShowAllSteps
        {
            get
            {
                return chkShowAllSteps.Checked;
            }
            set
            {
                chkShowAllSteps.Checked = value;
            }
        }

        /// <summary>
        /// Null when the task couldn't be loaded or the resultset came from another database.
        /// </summary>
        public TaskInfo TaskInfo
        {
            get
            {
                return taskInfo;
            }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(true)]
        public bool ShowResultsetDetail
        {
            get
            {
                return tableResultset.Visible;
            }
            set
            {
                tableResultset.Visible = value;
            }
        }

        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(true)]
        public bool ShowResultsetDetailHeader
        {
            get
            {
                return resultsetHeader.Visible;
            }
            set
            {
                resultsetHeader.Visible = value;
            }
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Lays out an 11-row table docked at the top for the details and a grid filling the rest,
        /// and wires the checkbox and grid events.
        /// </summary>
        private void InitializeComponent()
        {
        	this.tableResultset = new System.Windows.Forms.TableLayoutPanel();
        	this.resultsetHeader = new TelleRa.DotNet.Controls.SectionHeader();
        	this.label1 = new System.Windows.Forms.Label();
        	this.label2 = new System.Windows.Forms.Label();
        	this.label3 = new System.Windows.Forms.Label();
        	this.label4 = new System.Windows.Forms.Label();
        	this.lblWrongMasterDBID = new System.Windows.Forms.Label();
        	this.lblResultsetCreated = new System.Windows.Forms.Label();
        	this.lblCreatedBy = new System.Windows.Forms.Label();
        	this.lblAppInfo = new System.Windows.Forms.Label();
        	this.lblSessionID = new System.Windows.Forms.Label();
        	this.lblMasterDBID = new System.Windows.Forms.Label();
        	this.label5 = new System.Windows.Forms.Label();
        	this.txtMasterDBID = new System.Windows.Forms.Label();
        	this.txtServerURLs = new System.Windows.Forms.Label();
        	this.chkShowAllSteps = new System.Windows.Forms.CheckBox();
        	this.label6 = new System.Windows.Forms.Label();
        	this.lblSize = new System.Windows.Forms.Label();
        	this.gridStepValues = new TelleRa.DotNet.Controls.GeneralDesktopList();
        	this.tableResultset.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// tableResultset
        	// 
        	this.tableResultset.AutoSize = true;
        	this.tableResultset.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.tableResultset.BackColor = System.Drawing.Color.Transparent;
        	this.tableResultset.ColumnCount = 2;
        	this.tableResultset.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        	this.tableResultset.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.tableResultset.Controls.Add(this.resultsetHeader, 0, 0);
        	this.tableResultset.Controls.Add(this.label1, 0, 1);
        	this.tableResultset.Controls.Add(this.label2, 0, 5);
        	this.tableResultset.Controls.Add(this.label3, 0, 7);
        	this.tableResultset.Controls.Add(this.label4, 0, 6);
        	this.tableResultset.Controls.Add(this.lblWrongMasterDBID, 0, 2);
        	this.tableResultset.Controls.Add(this.lblResultsetCreated, 1, 7);
        	this.tableResultset.Controls.Add(this.lblCreatedBy, 1, 6);
        	this.tableResultset.Controls.Add(this.lblAppInfo, 1, 5);
        	this.tableResultset.Controls.Add(this.lblSessionID, 1, 1);
        	this.tableResultset.Controls.Add(this.lblMasterDBID, 0, 3);
        	this.tableResultset.Controls.Add(this.label5, 0, 4);
        	this.tableResultset.Controls.Add(this.txtMasterDBID, 1, 3);
        	this.tableResultset.Controls.Add(this.txtServerURLs, 1, 4);
        	this.tableResultset.Controls.Add(this.chkShowAllSteps, 0, 10);
        	this.tableResultset.Controls.Add(this.label6, 0, 9);
        	this.tableResultset.Controls.Add(this.lblSize, 1, 9);
        	this.tableResultset.Dock = System.Windows.Forms.DockStyle.Top;
        	this.tableResultset.Location = new System.Drawing.Point(0, 0);
        	this.tableResultset.Name = "tableResultset";
        	this.tableResultset.RowCount = 11;
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.RowStyles.Add(new System.Windows.Forms.RowStyle());
        	this.tableResultset.Size = new System.Drawing.Size(436, 197);
        	this.tableResultset.TabIndex = 1;
        	// 
        	// resultsetHeader
        	// 
        	this.resultsetHeader.AllowClicking = false;
        	this.resultsetHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.tableResultset.SetColumnSpan(this.resultsetHeader, 2);
        	this.resultsetHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
        	this.resultsetHeader.Location = new System.Drawing.Point(1, 1);
        	this.resultsetHeader.Margin = new System.Windows.Forms.Padding(1);
        	this.resultsetHeader.Name = "resultsetHeader";
        	this.resultsetHeader.Size = new System.Drawing.Size(434, 15);
        	this.resultsetHeader.TabIndex = 0;
        	this.resultsetHeader.Text = "Resultset Information";
        	// 
        	// label1
        	// 
        	this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label1.AutoSize = true;
        	this.label1.Location = new System.Drawing.Point(0, 18);
        	this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(63, 15);
        	this.label1.TabIndex = 1;
        	this.label1.Text = "Session ID:";
        	// 
        	// label2
        	// 
        	this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label2.AutoSize = true;
        	this.label2.Location = new System.Drawing.Point(0, 105);
        	this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label2.Name = "label2";
        	this.label2.Size = new System.Drawing.Size(98, 15);
        	this.label2.TabIndex = 2;
        	this.label2.Text = "App Information:";
        	// 
        	// label3
        	// 
        	this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label3.AutoSize = true;
        	this.label3.Location = new System.Drawing.Point(0, 139);
        	this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label3.Name = "label3";
        	this.label3.Size = new System.Drawing.Size(101, 15);
        	this.label3.TabIndex = 3;
        	this.label3.Text = "Resultset Created:";
        	// 
        	// label4
        	// 
        	this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label4.AutoSize = true;
        	this.label4.Location = new System.Drawing.Point(0, 122);
        	this.label4.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label4.Name = "label4";
        	this.label4.Size = new System.Drawing.Size(67, 15);
        	this.label4.TabIndex = 4;
        	this.label4.Text = "Created By:";
        	// 
        	// lblWrongMasterDBID
        	// 
        	this.lblWrongMasterDBID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.lblWrongMasterDBID.AutoSize = true;
        	this.tableResultset.SetColumnSpan(this.lblWrongMasterDBID, 2);
        	this.lblWrongMasterDBID.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
        	this.lblWrongMasterDBID.Location = new System.Drawing.Point(3, 37);
        	this.lblWrongMasterDBID.Margin = new System.Windows.Forms.Padding(3);
        	this.lblWrongMasterDBID.Name = "lblWrongMasterDBID";
        	this.lblWrongMasterDBID.Size = new System.Drawing.Size(430, 30);
        	this.lblWrongMasterDBID.TabIndex = 11;
        	this.lblWrongMasterDBID.Text = "Note: This resultset was created from an app in a different server database.  Some" +
			" information cannot be determined.";
        	this.lblWrongMasterDBID.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        	this.lblWrongMasterDBID.Visible = false;
        	// 
        	// lblResultsetCreated
        	// 
        	this.lblResultsetCreated.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblResultsetCreated.AutoEllipsis = true;
        	this.lblResultsetCreated.AutoSize = true;
        	this.lblResultsetCreated.Location = new System.Drawing.Point(107, 139);
        	this.lblResultsetCreated.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
        	this.lblResultsetCreated.Name = "lblResultsetCreated";
        	this.lblResultsetCreated.Size = new System.Drawing.Size(326, 15);
        	this.lblResultsetCreated.TabIndex = 13;
        	this.lblResultsetCreated.Text = "label5";
        	// 
        	// lblCreatedBy
        	// 
        	this.lblCreatedBy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblCreatedBy.AutoEllipsis = true;
        	this.lblCreatedBy.AutoSize = true;
        	this.lblCreatedBy.Location = new System.Drawing.Point(107, 122);
        	this.lblCreatedBy.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        	this.lblCreatedBy.Name = "lblCreatedBy";
        	this.lblCreatedBy.Size = new System.Drawing.Size(326, 15);
        	this.lblCreatedBy.TabIndex = 13;
        	this.lblCreatedBy.Text = "label5";
        	// 
        	// lblAppInfo
        	// 
        	this.lblAppInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblAppInfo.AutoEllipsis = true;
        	this.lblAppInfo.AutoSize = true;
        	this.lblAppInfo.Location = new System.Drawing.Point(107, 105);
        	this.lblAppInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        	this.lblAppInfo.Name = "lblAppInfo";
        	this.lblAppInfo.Size = new System.Drawing.Size(326, 15);
        	this.lblAppInfo.TabIndex = 13;
        	this.lblAppInfo.Text = "label5";
        	// 
        	// lblSessionID
        	// 
        	this.lblSessionID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblSessionID.AutoEllipsis = true;
        	this.lblSessionID.AutoSize = true;
        	this.lblSessionID.Location = new System.Drawing.Point(107, 18);
        	this.lblSessionID.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        	this.lblSessionID.Name = "lblSessionID";
        	this.lblSessionID.Size = new System.Drawing.Size(326, 15);
        	this.lblSessionID.TabIndex = 13;
        	this.lblSessionID.Text = "label5";
        	// 
        	// lblMasterDBID
        	// 
        	this.lblMasterDBID.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.lblMasterDBID.AutoSize = true;
        	this.lblMasterDBID.ForeColor = System.Drawing.SystemColors.ControlText;
        	this.lblMasterDBID.Location = new System.Drawing.Point(0, 71);
        	this.lblMasterDBID.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.lblMasterDBID.Name = "lblMasterDBID";
        	this.lblMasterDBID.Size = new System.Drawing.Size(71, 15);
        	this.lblMasterDBID.TabIndex = 12;
        	this.lblMasterDBID.Text = "Server DBID:";
        	// 
        	// label5
        	// 
        	this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label5.AutoSize = true;
        	this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
        	this.label5.Location = new System.Drawing.Point(0, 88);
        	this.label5.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label5.Name = "label5";
        	this.label5.Size = new System.Drawing.Size(99, 15);
        	this.label5.TabIndex = 12;
        	this.label5.Text = "Destination URLs:";
        	// 
        	// txtMasterDBID
        	// 
        	this.txtMasterDBID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.txtMasterDBID.AutoEllipsis = true;
        	this.txtMasterDBID.AutoSize = true;
        	this.txtMasterDBID.Location = new System.Drawing.Point(107, 71);
        	this.txtMasterDBID.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        	this.txtMasterDBID.Name = "txtMasterDBID";
        	this.txtMasterDBID.Size = new System.Drawing.Size(326, 15);
        	this.txtMasterDBID.TabIndex = 13;
        	this.txtMasterDBID.Text = "label5";
        	// 
        	// txtServerURLs
        	// 
        	this.txtServerURLs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.txtServerURLs.AutoEllipsis = true;
        	this.txtServerURLs.AutoSize = true;
        	this.txtServerURLs.Location = new System.Drawing.Point(107, 88);
        	this.txtServerURLs.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
        	this.txtServerURLs.Name = "txtServerURLs";
        	this.txtServerURLs.Size = new System.Drawing.Size(326, 15);
        	this.txtServerURLs.TabIndex = 13;
        	this.txtServerURLs.Text = "label5";
        	// 
        	// chkShowAllSteps
        	// 
        	this.chkShowAllSteps.Anchor = System.Windows.Forms.AnchorStyles.Right;
        	this.chkShowAllSteps.AutoSize = true;
        	this.tableResultset.SetColumnSpan(this.chkShowAllSteps, 2);
        	this.chkShowAllSteps.Location = new System.Drawing.Point(297, 177);
        	this.chkShowAllSteps.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
        	this.chkShowAllSteps.Name = "chkShowAllSteps";
        	this.chkShowAllSteps.Size = new System.Drawing.Size(136, 19);
        	this.chkShowAllSteps.TabIndex = 10;
        	this.chkShowAllSteps.Text = "Show all steps in app";
        	this.chkShowAllSteps.UseVisualStyleBackColor = true;
        	this.chkShowAllSteps.CheckedChanged += new System.EventHandler(this.chkShowAllSteps_CheckedChanged);
        	// 
        	// label6
        	// 
        	this.label6.Anchor = System.Windows.Forms.AnchorStyles.Left;
        	this.label6.AutoSize = true;
        	this.label6.Location = new System.Drawing.Point(0, 157);
        	this.label6.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
        	this.label6.Name = "label6";
        	this.label6.Size = new System.Drawing.Size(30, 15);
        	this.label6.TabIndex = 3;
        	this.label6.Text = "Size:";
        	// 
        	// lblSize
        	// 
        	this.lblSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        	this.lblSize.AutoEllipsis = true;
        	this.lblSize.AutoSize = true;
        	this.lblSize.Location = new System.Drawing.Point(107, 157);
        	this.lblSize.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
        	this.lblSize.Name = "lblSize";
        	this.lblSize.Size = new System.Drawing.Size(326, 15);
        	this.lblSize.TabIndex = 13;
        	this.lblSize.Text = "label5";
        	// 
        	// gridStepValues
        	// 
        	this.gridStepValues.AllowSorting = true;
        	this.gridStepValues.BackColor = System.Drawing.SystemColors.Window;
        	this.gridStepValues.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABABQAAAAEAQlTdGVwIE5hbWWWAAAAAQABABAAAAAEAQVWYWx1ZWAA" +
			"AAABAAEA");
        	this.gridStepValues.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.gridStepValues.ExtendedColumn = 2;
        	this.gridStepValues.Font = new System.Drawing.Font("Segoe UI", 9F);
        	this.gridStepValues.GridLineColor = System.Drawing.Color.Gainsboro;
        	this.gridStepValues.Location = new System.Drawing.Point(0, 197);
        	this.gridStepValues.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        	this.gridStepValues.Name = "gridStepValues";
        	this.gridStepValues.Size = new System.Drawing.Size(436, 178);
        	this.gridStepValues.TabIndex = 9;
        	this.gridStepValues.Text = "Resultset Step Values";
        	this.gridStepValues.BeforeColumnSort += new TelleRa.DotNet.Controls.GeneralDesktopList.BeforeColumnSortHandler(this.gridStepValues_BeforeColumnSort);
        	this.gridStepValues.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridStepValues_DrawGridCell);
        	this.gridStepValues.DoubleClick += new System.EventHandler(this.gridStepValues_DoubleClick);
        	// 
        	// ResultsetViewer
        	// 
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        	this.BackColor = System.Drawing.Color.Transparent;
        	this.Controls.Add(this.gridStepValues);
        	this.Controls.Add(this.tableResultset);
        	this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        	this.Name = "ResultsetViewer";
        	this.Size = new System.Drawing.Size(436, 375);
        	this.tableResultset.ResumeLayout(false);
        	this.tableResultset.PerformLayout();
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }

        #endregion

        #region Designer Items

        private System.ComponentModel.IContainer components;
        private SectionHeader resultsetHeader;
        private TableLayoutPanel tableResultset;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private GeneralDesktopList gridStepValues;
        private CheckBox chkShowAllSteps;
        private Label lblWrongMasterDBID;
        private Label lblMasterDBID;
        private Label lblResultsetCreated;
        private Label lblCreatedBy;
        private Label lblAppInfo;
        private Label txtMasterDBID;
        private Label lblSessionID;
        private Label label5;
        private Label txtServerURLs;
        private Label label6;
        private Label lblSize;

        #endregion
    }
}
