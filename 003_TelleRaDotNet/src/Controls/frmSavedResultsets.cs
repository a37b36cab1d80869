/*
 * Lists the stored result sets not marked deleted (DELETED_BY below zero), highest ID first. Each
 * entry is labelled with its local creation time and session ID and carries its ID. Picking one
 * reads its DATA column by that ID, deserializes it into a Resultset and binds it to the viewer on
 * the right. Both queries run while holding a lock on the connection object.
 */
using System;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// The result sets saved in the repository, newest first; the one picked is shown in a
	/// ResultsetViewer.
	/// </summary>
	public class frmSavedResultsets : Form
	{
		private DBConnection connection;
		private ListBox lstResultsets;
		private ResultsetViewer viewer;

		public frmSavedResultsets(DBConnection Connection)
		{
			connection = Connection;
			Text = "Saved Result Sets";
			ClientSize = new System.Drawing.Size(760, 480);

			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Fill;
			split.SplitterDistance = 240;
			lstResultsets = new ListBox();
			lstResultsets.Dock = DockStyle.Fill;
			lstResultsets.IntegralHeight = false;
			lstResultsets.SelectedIndexChanged += lstResultsets_SelectedIndexChanged;
			viewer = new ResultsetViewer();
			viewer.Dock = DockStyle.Fill;
			viewer.Visible = false;
			split.Panel1.Controls.Add(lstResultsets);
			split.Panel2.Controls.Add(viewer);
			Controls.Add(split);

			lock (connection)
			{
				MFRecords records = connection.ExecuteReader("SELECT ID, SESSIONID, CREATE_DATE FROM MF_RESULTSET WHERE DELETED_BY<0 ORDER BY ID DESC").GetAsRecords();
				for (int i = 0; i < records.RecordCount; i++)
				{
					// A null CREATE_DATE leaves the date part empty. Otherwise the value is shown
					// in local time in the short "g" date-time format.
					string created = records[i].IsNull("CREATE_DATE") ? "" : records[i].GetDateTime("CREATE_DATE").ToLocalTime().ToString("g");
					lstResultsets.Items.Add(new ListEntry<long>(created + "  " + records[i].GetString("SESSIONID"), records[i].GetInt64("ID")));
				}
			}
		}

		private void lstResultsets_SelectedIndexChanged(object sender, EventArgs e)
		{
			// There is nothing to load when the selection is cleared or is not an ID entry.
			if (!(lstResultsets.SelectedItem is ListEntry<long>))
				return;
			try
			{
				byte[] data;
				lock (connection)
				{
					MFDBValues values = new MFDBValues();
					values.AddInt64(((ListEntry<long>)lstResultsets.SelectedItem).Value, "ID");
					data = (byte[])connection.ExecuteSingleValue("SELECT DATA FROM MF_RESULTSET WHERE ID=?", values, true);
				}
				// Deserialization and binding run outside the lock; only the read holds it.
				viewer.Bind(MFSerializer.Deserialize<Resultset>(data), connection);
				viewer.Visible = true;
			}
			catch (Exception ex)
			{
				// Hidden so that a previously shown result set is not left on screen beside the
				// error.
				viewer.Visible = false;
				Err.ShowError(this, "The result set could not be read: " + ex.Message, MessageBoxIcon.Warning);
			}
		}
	}
}
