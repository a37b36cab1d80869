/*
 * A WinForms user control that shows a one-line summary of an external database connection, with a
 * button that opens a dialog to change it. The Connection setter drives the display: it stores the
 * value, strips direct use when AllowDirect is false, and rewrites the label.
 * EnableConnectionHistory must be called with a DBConnection before history is used. When it has
 * been, each connection accepted in the dialog is added to a history object kept in that
 * connection's user preferences.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.ComponentModel; 
using System.Windows.Forms;

using System.Data.Common;
using System.Xml.Serialization;

using Microsoft.Win32;

using TelleRa.DotNet;
using TelleRa.DotNet.Database;


namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Summary description for CommonExternalConnectionSummary.
	/// </summary>
	public class CommonExternalConnectionSummary : System.Windows.Forms.UserControl
	{
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.Button btnChange;

        private TelleRa.DotNet.Database.ExternalDBConnectionInfo conn;
        private ExternalDBConnectionHistory history;
        private DBConnection userDbConn;
        /// <summary>
        /// Defaults to true. When false, a connection with UseDirect set is replaced by its
        /// WithoutDirect() result, both in the Connection setter and in AllowDirect.
        /// </summary>
        private bool showDirect = true;

        public CommonExternalConnectionSummary()
        {
            InitializeComponent();
        }

        public ExternalDBConnectionInfo Connection
        {
            get { return conn; }
            set 
            { 
                conn = value;
                // Stripping happens before the label is built, so the summary describes the stored
                // connection.
                if (!showDirect && conn != null && conn.UseDirect)
                    conn = conn.WithoutDirect();

                if (conn == null || conn.IsMissingData)
                {
                    lblSummary.Text = "(No connection data source)";
                    lblSummary.ForeColor = Color.DimGray;
                }
                else
                {
                    // A custom connection string takes priority over the type and server fields.
                    if (conn.CustomConnectionString.Length > 0)
                    {
                        lblSummary.Text = "Custom connection";
                        if (Utility.IsStep(conn.CustomConnectionString))
                            lblSummary.Text += " using value in step \"" + Utility.ConvertStepName(conn.CustomConnectionString) + "\"";
                        lblSummary.ForeColor = SystemColors.ControlText;
                    }
                    else
                    {
                        // The text is the type's display name, then the server name when
                        // AllowServer accepts this type and ODBC flag, otherwise the database
                        // name.
                        lblSummary.Text = EnumDescription<ExternalDBType>.GetDisplayName(value.Type) + " connection to ";
                        lblSummary.ForeColor = SystemColors.ControlText;
                        if (ExternalDBConnectionInfo.AllowServer(value.Type, value.UseODBC))
                            lblSummary.Text += value.ServerName;
                        else
                            lblSummary.Text += value.DatabaseName;
                    }
                }
            }
        }

        public void EnableConnectionHistory(DBConnection Connection)
        {
            if (Connection == null)
            {
                userDbConn = null;
                history = null;
            }
            else
            {
                userDbConn = Connection;
                // The history is read once here, with a new empty history as the fallback. Passing
                // null instead clears both fields, which turns off saving in btnChange_Click.
                history = userDbConn.UserPreferences.GetSetting("EXT_CONN_HISTORY", new ExternalDBConnectionHistory());
            }
        }

        private void btnChange_Click(object sender, System.EventArgs e)
        {
            // The dialog receives the current connection, the direct flag and the history, which
            // may be null.
            using (frmExternalConnectionSummary frm = new frmExternalConnectionSummary(conn, showDirect, history))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // Assigning through the property rather than the field refreshes the label and
                    // applies the direct rule.
                    Connection = frm.ExternalConnection;

                    if (history != null && userDbConn != null)
                    {
                        // save history
                        history.AddHistory(Connection);
                        // The whole history object is written back under the same key after every
                        // accepted change.
                        userDbConn.UserPreferences.SetSetting("EXT_CONN_HISTORY", history);
                    }
                }
            }
        }

        public bool AllowDirect
        {
            get { return showDirect; }
            set 
            { 
                showDirect = value;
                // Only the stored connection is adjusted here; the label keeps the text from the
                // last Connection assignment.
                if (conn != null && !showDirect && conn.UseDirect)
                    conn = conn.WithoutDirect();
            }
        }

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSummary = new System.Windows.Forms.Label();
            this.btnChange = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSummary
            // 
            this.lblSummary.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSummary.AutoSize = true;
            this.lblSummary.Location = new System.Drawing.Point(-1, 5);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Size = new System.Drawing.Size(131, 15);
            this.lblSummary.TabIndex = 0;
            this.lblSummary.Text = "(No database specified)";
            // 
            // btnChange
            // 
            this.btnChange.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnChange.AutoSize = true;
            this.btnChange.Location = new System.Drawing.Point(286, 0);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(100, 25);
            this.btnChange.TabIndex = 2;
            this.btnChange.Text = "&Data Source...";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // CommonExternalConnectionSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.lblSummary);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CommonExternalConnectionSummary";
            this.Size = new System.Drawing.Size(387, 26);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

    }
}
