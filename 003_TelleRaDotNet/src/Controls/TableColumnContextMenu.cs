/*
 * Shows a borderless drop-down that hosts a TableColumnBrowser bound to a database connection.
 * When the user picks a column in the browser, the drop-down closes and passes the choice on
 * through its own TableColumnClicked event.
 */
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	public class TableColumnContextMenu : ToolStripDropDown
	{
		private DBConnection conn;
		private ObjectInfo targetObject;
		private bool tablesOnly;
		private TableColumnBrowser browser;
		private ToolStripControlHost host;
		public event TableColumnBrowser.TableColumnClickedHandler TableColumnClicked;
		private bool skipHiddenColumns = true;

		public TableColumnContextMenu(DBConnection Connection, string TargetObjectName, bool SkipHiddenColumns, bool TablesOnly)
		{
			conn = Connection;
			// Holds the connection's lock across the existence check and the fetch, so other code
			// locking the same connection cannot run between them. A name that does not exist
			// leaves targetObject null.
			lock (conn)
			{
				if (conn.HasObject(TargetObjectName))
					targetObject = conn.GetObjectInfo(TargetObjectName, true);
				else
					targetObject = null;
			}
			this.skipHiddenColumns = SkipHiddenColumns;
			this.tablesOnly = TablesOnly;
			browser = new TableColumnBrowser();
			browser.Bind(conn, skipHiddenColumns, tablesOnly);
			browser.SearchText = null;
			browser.TableColumnSelected += new TableColumnBrowser.TableColumnClickedHandler(browser_TableColumnSelected);

			ToolStripControlHost host = new ToolStripControlHost(browser);
			host.Margin = Padding.Empty;
			host.Padding = Padding.Empty;
			Margin = Padding.Empty;
			Padding = new Padding(1);
			host.AutoSize = false;
			host.Size = new Size(320,450);
			Items.Add(host);
		}

		private void browser_TableColumnSelected(ObjectInfo ObjectClicked, ColumnInfo ColumnClicked)
		{
			// Closes first, so subscribers run after the drop-down is dismissed.
			Close();
			if (TableColumnClicked != null)
				TableColumnClicked(ObjectClicked, ColumnClicked);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				conn = null;
				targetObject = null;
				if (browser != null)
				{
					browser.TableColumnSelected -= browser_TableColumnSelected;
					browser.Dispose();
					browser = null;
				}
				if (host != null)
				{
					host.Dispose();
					host = null;
				}
			}
			base.Dispose(disposing);
		}

		public void Show(Button TargetControl)
		{
			// The point is relative to the button, so y is its height plus one pixel and the menu
			// opens just below it. Focus then moves into the browser.
			Show(TargetControl, new Point(0, TargetControl.Height + 1));
			browser.Focus();
		}
	}
}
