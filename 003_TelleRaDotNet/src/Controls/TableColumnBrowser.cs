/*
 * Shows the tables of a bound DBConnection as a tree, with each table's columns as child nodes,
 * filtered by the text of a search bar docked above it. Bind stores the connection and options and
 * calls Fill, which rebuilds all nodes while holding a lock on the connection. The search bar's
 * PerformSearch event and the SearchText setter also call Fill. A left click away from the expand
 * glyph, Enter in the tree, and Enter in the search bar all go through Select, which raises
 * TableColumnSelected. Up and Down pressed in the search bar move the tree's selection, so the
 * list can be walked without leaving the search box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Browses the database's tables and their columns under a search bar. Clicking (or Enter on)
	/// a table or a column raises TableColumnSelected, with a null column for a table.
	/// </summary>
	public class TableColumnBrowser : UserControl
	{
		public delegate void TableColumnClickedHandler(ObjectInfo ObjectClicked, ColumnInfo ColumnClicked);
		public event TableColumnClickedHandler TableColumnSelected;

		private SearchBar searchBar;
		private TreeView tree;
		private DBConnection connection;
		private bool skipHiddenColumns = true;
		private bool tablesOnly = false;

		public TableColumnBrowser()
		{
			searchBar = new SearchBar();
			searchBar.Dock = DockStyle.Top;
			searchBar.HintText = "Search tables and columns";
			searchBar.PerformSearch += delegate(string SearchText) { Fill(); };
			searchBar.ProcessSearchCommandKey += searchBar_ProcessSearchCommandKey;

			tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			// Keeps the chosen node visibly highlighted while focus stays in the search bar, where
			// Up and Down move it.
			tree.HideSelection = false;
			tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
			{
				// A click on the expand glyph only opens the table.
				if (e.Button == MouseButtons.Left && tree.HitTest(e.Location).Location != TreeViewHitTestLocations.PlusMinus)
					Select(e.Node);
			};
			tree.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Return && tree.SelectedNode != null)
				{
					Select(tree.SelectedNode);
					e.Handled = true;
				}
			};

			// The tree is added before the search bar because WinForms docks controls in reverse
			// z-order. The later Top-docked bar therefore takes its strip first, and the
			// Fill-docked tree gets the rest.
			Controls.Add(tree);
			Controls.Add(searchBar);
		}

		public void Bind(DBConnection Connection, bool SkipHiddenColumns, bool TablesOnly)
		{
			connection = Connection;
			skipHiddenColumns = SkipHiddenColumns;
			tablesOnly = TablesOnly;
			Fill();
		}

		/// <summary>
		/// The search text; tables and columns whose names hold it are shown (null or "" for all).
		/// </summary>
		public string SearchText
		{
			get { return searchBar.Text; }
			set
			{
				searchBar.Text = (value == null ? "" : value);
				Fill();
			}
		}

		private void Fill()
		{
			tree.BeginUpdate();
			try
			{
				// Each Fill replaces the whole tree, so the earlier selection and expanded state
				// are lost.
				tree.Nodes.Clear();
				if (connection == null)
					return;
				string filter = searchBar.Text;
				// Holding the connection's monitor means code that locks the same object cannot
				// interleave with the count and index reads below.
				lock (connection)
				{
					int count = connection.ObjectCount;
					for (int index = 0; index < count; index++)
					{
						ObjectInfo obj = connection.GetObjectByIndex(index, !tablesOnly);
						bool objectMatches = Matches(obj.ObjectName, filter);
						TreeNode objectNode = new TreeNode(obj.ObjectName);
						objectNode.Tag = obj;
						if (!tablesOnly)
						{
							for (int c = 0; c < obj.ColumnCount; c++)
							{
								ColumnInfo column = obj[c];
								// Hidden columns are dropped before matching, so a hidden column
								// never makes its table appear.
								if (skipHiddenColumns && !column.Visible)
									continue;
								// When the table name matches, every kept column is listed;
								// otherwise only the matching ones are. For example, filter "id"
								// on table "Orders" with columns "OrderID" and "Date" shows Orders
								// with OrderID alone.
								if (objectMatches || Matches(column.ColumnName, filter))
								{
									TreeNode columnNode = new TreeNode(column.ColumnName);
									columnNode.Tag = column;
									objectNode.Nodes.Add(columnNode);
								}
							}
						}
						// With TablesOnly set, a table node never has children, so only tables
						// whose own name matches are shown.
						if (objectMatches || objectNode.Nodes.Count > 0)
						{
							tree.Nodes.Add(objectNode);
							// Tables shown only for a matching column open to show it.
							if (!objectMatches)
								objectNode.Expand();
						}
					}
				}
			}
			finally
			{
				tree.EndUpdate();
			}
		}

		private static bool Matches(string Name, string Filter)
		{
			// A null or empty filter matches everything. Otherwise the test is a case-insensitive
			// substring search under the current culture, so "ord" matches "Orders". A null name
			// never matches a non-empty filter.
			return Filter == null || Filter.Length == 0 || (Name != null && Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}

		private void Select(TreeNode Node)
		{
			if (TableColumnSelected == null || Node == null)
				return;
			// A column node's table comes from its parent, which Fill always builds as the
			// ObjectInfo node.
			if (Node.Tag is ColumnInfo)
				TableColumnSelected((ObjectInfo)Node.Parent.Tag, (ColumnInfo)Node.Tag);
			else if (Node.Tag is ObjectInfo)
				TableColumnSelected((ObjectInfo)Node.Tag, null);
		}

		private bool searchBar_ProcessSearchCommandKey(Keys Key)
		{
			// Down with nothing selected picks the first table; on the last visible node the
			// selection stays put.
			if (Key == Keys.Down && tree.Nodes.Count > 0)
			{
				tree.SelectedNode = (tree.SelectedNode == null ? tree.Nodes[0] : (tree.SelectedNode.NextVisibleNode != null ? tree.SelectedNode.NextVisibleNode : tree.SelectedNode));
				return true;
			}
			// Up with nothing selected, or on the first visible node, does nothing and returns
			// false.
			if (Key == Keys.Up && tree.SelectedNode != null && tree.SelectedNode.PrevVisibleNode != null)
			{
				tree.SelectedNode = tree.SelectedNode.PrevVisibleNode;
				return true;
			}
			if (Key == Keys.Return && tree.SelectedNode != null)
			{
				Select(tree.SelectedNode);
				return true;
			}
			return false;
		}
	}
}
