/*
 * Hosts an inline, multi-column editor for one ItemEntry. Bind stores the item and a column count
 * clamped to 1..10, then RemakeLayout spreads the visible, non-ignored columns over side-by-side
 * pnlED panels, giving each column a ClientStep bound under the "MF_ED" session. The pnlED panels
 * implement IClientStepEventHandler by forwarding to their grandparent, which is this editor, and
 * the editor reads and writes the ItemEntry columns. RealizeChanges pushes pending edits through
 * every ClientStep, and SetStepValue marks failed writes through the shared
 * realizingChanges/errorsInData flags. Static helpers copy a file into a blob column and write a
 * blob out to the temp folder, using companion NAME and TYPE columns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using TelleRa;
using TelleRa.Database;
using TelleRa.ScreenDesign;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// A control that is used for inline editing of an ItemEntry, which allows for a DC-like
	/// panel to be added to Windows Forms.
	/// </summary>
	public class EDEditor : System.Windows.Forms.UserControl, IClientStepEventHandler
	{
		#region Members

		/// <summary>
		/// The bound entry; Bind must run before any handler method, since they all read it without
		/// a null check.
		/// </summary>
		ItemEntry item = null;
		/// <summary>
		/// Pixel width of the widest caption in each panel, indexed like the panels;
		/// AutoSizeLabelWidths fills it and ResizePanels reads it.
		/// </summary>
		int[] labelWidths = null;
		/// <summary>
		/// Inner panel that holds either the placeholder label or the pnlED panels; it is sized to
		/// its contents, and this control scrolls when it doesn't fit.
		/// </summary>
		Panel content = null;
		int columns = 1;
		/// <summary>
		/// Keys are the upper-cased column names; RemakeLayout and SetStepValue look ColumnName up
		/// against them as stored.
		/// </summary>
		Dictionary<string, string> ignoreColumns = new Dictionary<string, string>();
		/// <summary>
		/// True only while RealizeChanges runs, so SetStepValue knows to set errorsInData on a
		/// failed write.
		/// </summary>
		bool realizingChanges = false;
		bool errorsInData = false;
		public delegate void TextChangingHandler(string ColumnName);
		/// <summary>
		/// Backing delegate for TextChanging; it stays null while no handler is attached.
		/// </summary>
		TextChangingHandler cr = null;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Event when the text changes for a step.
		/// </summary>
		public event TextChangingHandler TextChanging
		{
			// Combining with a null cr yields just the new handler, and removing the last one sets
			// cr back to null, which SetStepValue checks.
			add { cr = (TextChangingHandler)Delegate.Combine(cr, value); }
			remove { cr = (TextChangingHandler)Delegate.Remove(cr, value); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public EDEditor()
			: base()
		{
			this.InitializeComponent();
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			// The content panel starts at the control's designer size and doesn't scroll itself;
			// ResizePanels resizes it and switches scrolling on the outer control.
			content = new Panel();
			content.BackColor = Color.Transparent;
			content.AutoScroll = false;
			content.AutoSize = false;
			content.Bounds = new Rectangle(0, 0, Width, Height);
			Controls.Add(content);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Binds a data entry item to the control for inline data entry.
		/// </summary>
		/// <param name="Item">The item entry to bind</param>
		/// <param name="Columns">The number of columns to display information with</param>
		/// <param name="IgnoreColumnList">A set of column names to not show</param>
		public void Bind(ItemEntry Item, int Columns, string[] IgnoreColumnList)
		{
			item = Item;
			columns = Columns;
			// A repeated name, even one differing only in case such as "a" and "A", makes
			// Dictionary.Add throw, and a null entry fails on ToUpper.
			ignoreColumns.Clear();
			if (IgnoreColumnList != null)
				foreach (string s in IgnoreColumnList) ignoreColumns.Add(s.ToUpper(), s);

			// For example, Bind(item, 0, null) shows one column and Bind(item, 12, null) shows
			// ten.
			if (columns < 1) columns = 1;
			if (columns > 10) columns = 10;
			RemakeLayout();
		}

		/// <summary>
		/// Actually realizes the changes on the form into the underlying data item.
		/// </summary>
		/// <returns>True if the realization was successful, false otherwise</returns>
		public bool RealizeChanges()
		{
			// With no visible columns there is nothing to push, so this counts as success.
			if (!HasVisibleColumns) return true;
			try
			{
				realizingChanges = true;
				errorsInData = false;

				// A single child that isn't a pnlED is the placeholder label, so there are no
				// steps to realize.
				if (content.Controls.Count == 1 && !(content.Controls[0] is pnlED)) return true; // nothing but text

				for (int i = 0; i < content.Controls.Count; i++)
				{
					pnlED p = (pnlED)content.Controls[i];
					try
					{
						// Each panel is disabled while its steps push their values and re-enabled
						// in the finally, even if a step throws.
						p.Enabled = false;
						foreach (ClientStep cs in p.Controls)
							cs.RealizeChanges();
					}
					finally { p.Enabled = true; }
				}
				// Focus is parked on the content panel after every step has been realized.
				content.Focus();
				// False when SetStepValue flagged a failed write during this pass.
				return !errorsInData;
			}
			finally
			{
				// The flags are cleared even if an exception escapes, so the next pass starts
				// clean.
				realizingChanges = false;
				errorsInData = false;
			}
		}

		/// <summary>
		/// Rebuilds all editors from scratch: old children are disposed, visible columns are
		/// gathered in item order and dealt out to panels, then label widths, panel sizes and
		/// colors are applied.
		/// </summary>
		private void RemakeLayout()
		{
			try
			{
				this.SuspendLayout();
				// The old panels are disposed before they are removed, so each Bind replaces every
				// editor.
				foreach (Control c in content.Controls) c.Dispose();
				content.Controls.Clear();

				// Get the list of columns we'll be displaying
				List<ColumnEntry> columnList = new List<ColumnEntry>();
				for (int i = 0; i < item.ColumnCount; i++)
				{
					ColumnEntry col = item[i];
					if (col.ColumnInfo.Visible
						&& !ignoreColumns.ContainsKey(col.ColumnInfo.ColumnName))
						columnList.Add(col);
				}

				// handle the no-visible-columns situation
				if (columnList.Count == 0)
				{
					// Placeholder shown when no column survives the filter; RealizeChanges and
					// ResizePanels treat a lone non-panel child as this case.
					CustomLabel cLabel = new CustomLabel();
					cLabel.ForeColor = this.ForeColor;
					cLabel.ForeColorAlpha = 180;
					cLabel.Text = "(There are no visible columns defined for this object)";
					cLabel.ShowBorder = false;
					cLabel.AlignmentCenterCenter = true;
					cLabel.Parent = content;
					cLabel.Dock = DockStyle.Fill;
					content.AutoScroll = false;
					cLabel.SendToBack();
					ResizePanels();
					return;
				}

				// Create the robo panels
				int numberOfPanels = columns;
				// Never more panels than columns, so each panel gets at least one editor;
				// ResizePanels relies on that when it reads each panel's last control.
				if (columns > columnList.Count) numberOfPanels = columnList.Count;
				pnlED[] panels = new pnlED[numberOfPanels];
				for (int i = 0; i < numberOfPanels; i++)
				{
					panels[i] = new pnlED();
					panels[i].BackColor = Color.Transparent;
					panels[i].Font = content.Font;
					// Panels stay hidden until ResizePanels gives them their final bounds.
					panels[i].Visible = false;
					panels[i].Parent = content;
				}
				int panelPointer = 0;

				// Done to allow for fair distribution of columns when there are more than 
				// one column in the dialog box.
				int[] totals = new int[panels.Length];
				{
					// Integer division. For 7 columns over 3 panels, mean is 2 and the remainder
					// of 1 goes to the first panel, so totals is {3, 2, 2}.
					int mean = Convert.ToInt32(columnList.Count / panels.Length);
					for (int i = 0; i < totals.Length; i++) totals[i] = mean;
					for (int i = 0; i < columnList.Count - (mean * panels.Length); i++)
						totals[i]++;
					int totalPoint = totals[0];
					// totalPoint is the running end index of the current panel. With totals {3, 2,
					// 2}, the pointer moves to panel 1 after i = 2 and to panel 2 after i = 4, and
					// the last panel takes the rest.
					for (int i = 0; i < columnList.Count; i++)
					{
						// The column's index in the list becomes its TabIndex, so tab order
						// follows column order across the panels.
						CreateColumnEditor(columnList[i], panels[panelPointer], i);
						if (panelPointer < panels.Length - 1
							&& (i + 1) == totalPoint)
						{
							panelPointer++;
							totalPoint += totals[panelPointer];
						}
					}
				}

				AutoSizeLabelWidths(panels);
				ResizePanels();
				ColorizeColumnEditors(DesktopUI.Current);
			}
			finally { this.ResumeLayout(); }
		}

		/// <summary>
		/// Gets whether or not there are any visible columns to edit
		/// </summary>
		public bool HasVisibleColumns
		{
			get
			{
				if (content != null
					&& content.Controls.Count == 1
					&& content.Controls[0] is Label)
					return false; // no visible columns
				return true;
			}
		}

		/// <summary>
		/// Builds one ClientStep for a column: it picks a step style from the input mechanism,
		/// stacks the step below the panel's last control, and binds it by column name under the
		/// "MF_ED" session.
		/// </summary>
		private void CreateColumnEditor(ColumnEntry ForColumn, pnlED AttachToPanel, int TabIndex)
		{
			// Mechanisms not listed below, ComboBox among them, fall back to a plain text box.
			StepStyle sty = StepStyle.TextBox;
			int autoHeight = 0;
			switch (ForColumn.ColumnInfo.InputMechanism)
			{
				case ColumnInputMechanism.ComboBox: sty = StepStyle.TextBox; break;
				case ColumnInputMechanism.MultipleChoiceBox:
				{
					sty = StepStyle.MultipleChoice;
					// Heights are fractions of UI.CurrentDPI.Height; when that is 96, this gives
					// 72 and the reveal button below gives 18. The other styles start at height 0.
					autoHeight = Convert.ToInt32(0.75d * UI.CurrentDPI.Height);
				}
				break;
				case ColumnInputMechanism.PrinterList: sty = StepStyle.PrinterList; break;
				case ColumnInputMechanism.PrinterListCaption: sty = StepStyle.PrinterListCaption; break;
				case ColumnInputMechanism.RevealButton:
				{
					sty = StepStyle.CheckBox;
					autoHeight = Convert.ToInt32(0.1875d * UI.CurrentDPI.Height);
				}
				break;
				case ColumnInputMechanism.TextBox: sty = StepStyle.MultilineTextBox; break;
				case ColumnInputMechanism.FileAttachment: sty = StepStyle.Startbox; break;
			}

			int top = 0;
			if (AttachToPanel.Controls.Count > 0)
				top = AttachToPanel.Controls[AttachToPanel.Controls.Count - 1].Bottom + 4;

			StepControlProxy temp = new StepControlProxy();
			temp.Name = ForColumn.ColumnInfo.ColumnName;
			temp.Style = sty;
			temp.Bounds = new Rectangle(0, top, AttachToPanel.Width - 3, autoHeight);
			temp.Font = AttachToPanel.Font;
			temp.BackColor = AttachToPanel.BackColor;
			temp.BackColorBlend = Color.Empty;
			temp.ForeColor = this.ForeColor;
			temp.LabelCaption = ForColumn.ColumnInfo.DisplayName;
			// Provisional width; AutoSizeLabelWidths replaces it once all the panel's captions are
			// known.
			temp.LabelWidth = 1.25d;
			temp.LabelPosition = TelleRa.ScreenDesign.LabelPosition.Left;
			temp.Visible = true;
			temp.Enabled = true;
			temp.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			temp.TabIndex = TabIndex;
			temp.TabStop = true;
			temp.ReadOnly = ForColumn.ColumnInfo.ReadOnly;
			temp.LabelAlignment = TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Left;
			temp.Password = false;
			temp.ShowFocus = true;
			temp.EditAlignment = TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Left;
			temp.EditBackColor = SystemColors.Window;
			temp.EditForeColor = SystemColors.ControlText;

			MFControl mf = new MFControl(temp);
			// The proxy is disposed right after the MFControl is built from it; only the MFControl
			// goes on to ClientStep.Bind.
			temp.Dispose();

			ClientStep cs = new ClientStep();
			if (ForColumn.ColumnInfo.DataType == ColumnDataType.MF_String
				&& ForColumn.ColumnInfo.InputMechanism != ColumnInputMechanism.PrinterListCaption)
			{
				// Only string columns get a length cap; printer-list-caption columns are left
				// uncapped.
				cs.MaxLength = ForColumn.ColumnInfo.DataSize;
			}
			// The step is added to its panel before Bind, so a pnlED is already its parent when it
			// is bound.
			AttachToPanel.Controls.Add(cs);
			cs.Bind("MF_ED", ForColumn.ColumnInfo.ColumnName, mf);
		}

		/// <summary>
		/// Applies the desktop UI colors to the ClientSteps on the ED panel.
		/// </summary>
		/// <param name="Colors">The new desktop UI colors</param>
		public void ColorizeColumnEditors(DesktopUI Colors)
		{
			try
			{
				// Only ClientSteps inside pnlED panels are recolored; the placeholder label is
				// skipped. Any exception here is swallowed.
				foreach (Control c in content.Controls)
					if (c is pnlED)
						foreach (ClientStep cs in c.Controls)
						{
							cs.EditBackColor = Colors.TextEditBackColor;
							cs.EditForeColor = Colors.TextEditForeColor;
							// Flat style uses the configured border color; otherwise the border
							// falls back to the system ControlDark color.
							if (Colors.TextEditFlatStyle)
								cs.EditBorderColor = Colors.TextEditBorderColor;
							else
								cs.EditBorderColor = SystemColors.ControlDark;
						}
			}
			catch { }
		}

		private void AutoSizeLabelWidths(pnlED[] Panels)
		{
			using (Graphics g = this.CreateGraphics())
			{
				labelWidths = new int[Panels.Length];
				for (int i = 0; i < Panels.Length; i++)
				{
					pnlED p = Panels[i];
					// Each panel's label width starts at 50 pixels and grows to its widest
					// measured caption plus 4.
					int maxWidth = 50;
					foreach (ClientStep cs in p.Controls)
					{
						string caption = cs.LabelCaption;
						SizeF captionSize = g.MeasureString(caption, cs.Font);
						int captionWidth = captionSize.ToSize().Width + 4;
						if (captionWidth > maxWidth) maxWidth = captionWidth;
					}
					labelWidths[i] = maxWidth;
				}
			}
			for (int i = 0; i < Panels.Length; i++)
			{
				pnlED p = Panels[i];
				foreach (ClientStep cs in p.Controls)
					cs.LabelWidth = labelWidths[i] / UI.CurrentDPI.Width;
			}
		}

		/// <summary>
		/// Lays the panels side by side: each gets at least its label width plus 50 or an even
		/// share of the client width, a DPI-based gap separates them, and the outer control scrolls
		/// when content outgrows it.
		/// </summary>
		private void ResizePanels()
		{
			// An unbound editor has no children yet; this covers OnResize calls that come before
			// Bind.
			if (content == null || content.Controls.Count == 0)
			{
				return;
			}
			else if (!HasVisibleColumns)
			{
				content.Size = ClientSize;
				return;
			}
			
			// Even share per panel. With a 453-pixel client area and 3 panels this is 151.
			int adjusting = Convert.ToInt32(ClientRectangle.Width / content.Controls.Count);
			// Gap between panels, 12 when UI.CurrentDPI.Width is 96.
			int pad = Convert.ToInt32(0.125d * UI.CurrentDPI.Width);
			int[] widths = new int[content.Controls.Count];
			for (int i = 0; i < content.Controls.Count; i++)
			{
				// With label widths of 80, each panel needs 130, so the 151 share wins; the first
				// two panels lose the gap and become 139, and the last stays 151.
				widths[i] = (labelWidths == null ? 0 : labelWidths[i]) + 50;
				if (adjusting > widths[i]) widths[i] = adjusting;
				if (i < content.Controls.Count - 1)
					widths[i] -= pad; // create the invisible divider
			}
			int left = 0, maxBottom = 0, totalWidth = 0;
			for (int i = 0; i < content.Controls.Count; i++)
			{
				if (content.Controls[i] is pnlED)
				{
					pnlED p = (pnlED)content.Controls[i];
					// Content height is the deepest stacked step in any panel.
					int newBottom = p.Controls[p.Controls.Count - 1].Bottom;
					if (newBottom > maxBottom) maxBottom = newBottom;
					totalWidth += widths[i];
					// Continuing the example: 139 + 139 + 151 plus two gaps of 12 makes 453, which
					// exactly fills the client area.
					if (i > 0) totalWidth += pad;
				}
			}
			content.Size = new Size(totalWidth, maxBottom);
			
			for (int i = 0; i < content.Controls.Count; i++)
			{
				if (content.Controls[i] is pnlED)
				{
					pnlED p = (pnlED)content.Controls[i];
					p.Bounds = new Rectangle(left, 0, widths[i], maxBottom);
					left += widths[i] + pad;
					p.Visible = true;
				}
			}
			content.Visible = true;

			// Scrolling is switched on only when the sized content is wider or taller than the
			// control.
			if (content.Width > this.Width || content.Height > this.Height)
			{
				AutoScroll = true;
				return;
			}
			else
			{
				AutoScroll = false;
			}
		}

		/// <summary>
		/// Overriden to resize the contents when the control is resized
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			// Panels are relaid before the base handler raises Resize, so listeners see the new
			// layout.
			ResizePanels();
			base.OnResize(e);
		}

		/// <summary>
		/// Finds the control on the ED panel that corresponds to a column.
		/// </summary>
		/// <param name="ColumnName">The name of the column to look for</param>
		public ClientStep FindControlForColumn(string ColumnName)
		{
			// Each child is cast to pnlED, and a step matches when its Name equals the upper-cased
			// argument; returns null when none matches.
			for (int i = 0; i < content.Controls.Count; i++)
			{
				pnlED p = (pnlED)content.Controls[i];
				foreach (ClientStep cs in p.Controls)
					if (cs.Name == ColumnName.ToUpper())
						return cs;
			}
			return null;
		}

		/// <summary>
		/// Refreshes the value seen in a column
		/// </summary>
		/// <param name="ColumnName">The column in the record to refresh</param>
		public void RefreshColumn(string ColumnName)
		{
			ClientStep cs = FindControlForColumn(ColumnName);
			// The refresh needs both an editor for the column and the column on the item, so names
			// such as a missing NAME or TYPE companion are skipped.
			if (cs != null && item.ObjectInfo.HasColumn(ColumnName))
				cs.NotifyStepValueChanged("MF_ED", ColumnName);
		}

		/// <summary>
		/// Loads the contents of a file into a blob
		/// </summary>
		/// <param name="TargetItem">The item to load it into</param>
		/// <param name="TargetDataColumn">The column containing the blob data</param>
		/// <param name="FileName">The file name to attach</param>
		public static void LoadFileAttachment(ItemEntry TargetItem,
			string TargetDataColumn, string FileName)
		{
			// Read the file into a byte array.
			FileInfo fi = new FileInfo(FileName);
			// For "report.pdf" this gives "report", and fileExtension below becomes "pdf".
			String fileNameMinusExtension = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
			String fileExtension = fi.Extension.Replace(".", "");

			// The column type is checked before the file is opened, so a non-blob column fails
			// without reading anything.
			if (TargetItem[TargetDataColumn].ColumnInfo.DataType != ColumnDataType.MF_BlobData)
				throw new Exception("The column \"" + TargetDataColumn + "\" is not a blob column and cannot have a file attachment loaded into it.");

			byte[] values = new byte[fi.Length];
			FileStream fs = null;
			try
			{
				fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
				// A single Read into a buffer sized to the file length.
				fs.Read(values, 0, values.Length);
			}
			finally { if (fs != null) fs.Close(); }
			// The blob is stored first; failures while setting the companion columns are swallowed
			// and leave it in place.
			TargetItem[TargetDataColumn].Value = values;
			try
			{
				// Companion columns are named by suffix; for a blob column "DOC" they are
				// "DOCNAME" and "DOCTYPE".
				if (TargetItem.ObjectInfo.HasColumn(TargetDataColumn + "NAME"))
					TargetItem[TargetDataColumn + "NAME"].Value = fileNameMinusExtension;
				if (TargetItem.ObjectInfo.HasColumn(TargetDataColumn + "TYPE"))
					TargetItem[TargetDataColumn + "TYPE"].Value = fileExtension;
			}
			catch { }
		}
		
		/// <summary>
		/// Writes the contents of a blob to a temporary file and opens it
		/// </summary>
		/// <param name="TargetItem">The item to read it from</param>
		/// <param name="TargetDataColumn">The column containing the blob data</param>
		public static void LaunchFileAttachment(ItemEntry TargetItem,
			string TargetDataColumn)
		{
			// Builds a file name from the NAME and TYPE companions, writes the blob under the temp
			// folder and opens it; every failure, including the checks below, is rethrown with a
			// common prefix.
			ColumnEntry ce = TargetItem[TargetDataColumn];
			try
			{
				string fileName = null;
				try
				{
					if (TargetItem.ObjectInfo.HasColumn(TargetDataColumn + "NAME"))
						fileName = TargetItem[TargetDataColumn + "NAME"].Value.ToString();
				}
				catch { }
				if (fileName == null)
				{
					// With no readable NAME the base name is "UNKNOWN"; a TYPE value still gives
					// "UNKNOWN.pdf", which is allowed.
					fileName = "UNKNOWN";
				}
				try
				{
					if (TargetItem.ObjectInfo.HasColumn(TargetDataColumn + "TYPE"))
						fileName = fileName + "." + TargetItem[TargetDataColumn + "TYPE"].Value.ToString();
				}
				catch { }

				// Rejected only when neither companion supplied anything. NAME "report" with no
				// TYPE column yields "report", which passes.
				if (fileName == "UNKNOWN")
					throw new Exception("This blob cannot be displayed because the type is unknown.  Consider adding a corresponding TYPE column to the blob column name.");

				string tempDir = Path.GetFullPath(Path.GetTempPath()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				string fn = Path.GetFullPath(Path.Combine(tempDir, fileName));
				// The name must be a bare file name that resolves directly inside the temp folder,
				// compared case-insensitively, so separators or ".." are refused.
				if (Path.GetFileName(fileName) != fileName
					|| !string.Equals(Path.GetDirectoryName(fn), tempDir, StringComparison.OrdinalIgnoreCase))
					throw new Exception("This blob cannot be displayed because its file name is not valid.");
				FileStream fs = null;
				try
				{
					// FileMode.Create overwrites any earlier file of the same name.
					fs = new FileStream(fn, FileMode.Create, FileAccess.Write);
					byte[] values = (byte[])ce.Value;
					fs.Write(values, 0, values.Length);
				}
				finally { if (fs != null) fs.Close(); }

				Utility.OpenDocument(fn, null);
			}
			catch(Exception ex)
			{
				throw new Exception("This file could not be viewed because of an error.  " + ex.Message);
			}
		}

		#endregion

		#region IClientStepEventHandler Members

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void ButtonClick(string SessionID, string StepName)
		{
			// File attachments open a file picker; reveal buttons toggle a stored bool. Other
			// mechanisms do nothing.
			if (item.ObjectInfo[StepName].InputMechanism == ColumnInputMechanism.FileAttachment)
			{
				using (OpenFileDialog ofd = new OpenFileDialog())
				{
					try
					{
						ofd.Title = "Attach File";
						if (ofd.ShowDialog() == DialogResult.Cancel)
							return;
						LoadFileAttachment(item, StepName, ofd.FileName);
						// Refreshes the companions and then the blob; RefreshColumn skips any
						// companion the item lacks.
						RefreshColumn(StepName + "NAME");
						RefreshColumn(StepName + "TYPE");
						RefreshColumn(StepName);
					}
					catch(Exception ex)
					{
						// Cancelling the dialog returns before this block, so only real failures
						// are rewrapped here.
						throw new Exception("An error has occurred while attempting to attach the file.  " + ex.Message);
					}
				}
			}
			else if (item.ObjectInfo[StepName].InputMechanism == ColumnInputMechanism.RevealButton)
			{
				// is reveal button, we need to check datatype
				object val = item[StepName].Value;
				// The toggle rules are: null becomes true, a bool is inverted, a numeric 0 becomes
				// true, an empty string becomes true, and any other value or type becomes false. The
				// stored value is always a bool.
				if (val == null) val = true;
				else if (val is bool) val = !(bool)val;
				else if ((val is int) || (val is long))
					val = (System.Convert.ToInt64(val) == 0 ? true : false); // toggle
				else if (val is string)
					val = (val.ToString().Length == 0 ? true : false);
				else val = false;

				// The new bool is written back, then the column is refreshed so the check box
				// shows it.
				item[StepName].Value = val;
				RefreshColumn(StepName);
			}
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void LinkClick(string SessionID, string StepName)
		{
			try
			{
				// Unlike ButtonClick, failures here are shown as a warning and not rethrown.
				LaunchFileAttachment(item, StepName);
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "An error has occurred while attempting to launch the file attachment: "
					+ ex.Message, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void KeyNavigation(Control StepOrGrid, KeyEventArgs e)
		{
			// Only Tab, Up and Down are handled; Up and Shift+Tab move backward.
			if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				// Go the first field in the next panel.
				bool forward = e.KeyCode == Keys.Down || (e.KeyCode == Keys.Tab && !e.Shift);
				// Walks content's tab order past anything that isn't a tab-stop ClientStep inside
				// a pnlED, so focus can cross from one panel to the next.
				Control c = content.GetNextControl(StepOrGrid, forward);
				while (c != null
					&& (!c.TabStop
					|| !(c.Parent is pnlED) || !(c is ClientStep)))
					c = content.GetNextControl(c, forward);
				// If we didn't find the next control, look in the main panel for it.
				if (c == null)
				{
					Control ic = content;
					if (content.TopLevelControl != null) ic = content.TopLevelControl;
					// The search starts from this editor in the top-level form, or in content when
					// there is none, and stops at the next focusable tab stop.
					c = ic.GetNextControl(this, forward);
					while (c != null && (!c.TabStop || !c.CanFocus))
						c = ic.GetNextControl(c, forward);
				}
				if (c != null)
				{
					c.Focus();
					// The key is marked handled only when a target was found; otherwise default
					// processing continues.
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void GridActionRequest(string SessionID, string StepName, GridActionRequest Request)
		{
			// none
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void ClientStepKeyPressed(ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e)
		{
			// noop
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void FocusChanged(string SessionID, string StepName)
		{
			// no-op
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName,
			GridStyle Style, int Row, int Column)
		{
			// none
			return null;
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName)
		{
			// Unknown steps show as empty text instead of failing.
			if (item.ObjectInfo.HasColumn(StepName))
				return new StepDisplayInfo(item[StepName].FormattedValue);
			else
				return new StepDisplayInfo("");
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public object GetStepProperty(string SessionID, string StepName, string PropertyName)
		{
			return null;
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public List<RunningListEntry> GetStepListValues(string SessionID, string StepName)
		{
			// Pairs each list entry's display name with its database value; null when the column
			// is unknown or has no list.
			if (item.ObjectInfo.HasColumn(StepName) && item.ObjectInfo[StepName].List != null)
			{
				List<RunningListEntry> l = new List<RunningListEntry>();
				ListDefinition ld = item.ObjectInfo[StepName].List;
				int count = ld.Count;
				for (int i = 0; i < count; i++)
					l.Add(new RunningListEntry(ld.GetDisplayName(i), ld.GetDatabaseValue(i)));
				return l;
			}
			else return null;
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void SetStepProperty(string SessionID, string StepName, string PropertyName,
			object Value)
		{
			// no-op
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public void SetStepValue(string SessionID, string StepName, object Value)
		{
			// Writes edited text back to the column. Writes are skipped for ignored, read-only and
			// system columns, except NAME and any column of the MF_USER object.
			if (item.ObjectInfo.HasColumn(StepName))
			{
				ColumnEntry ce = item[StepName];
				ColumnInfo ci = ce.ColumnInfo;
				if (ignoreColumns.ContainsKey(ci.ColumnName)
					|| ci.ReadOnly
					|| (ci.IsSystemField
						&& ci.ColumnName != "NAME"
						&& ci.ParentObject.ObjectName != "MF_USER")) return; // no updates
				string ss = (Value == null ? "" : Value.ToString());
				// For blobs, only clearing passes through; a non-empty value is ignored, since
				// blobs are loaded through LoadFileAttachment.
				if (ci.DataType == ColumnDataType.MF_BlobData && ss.Length > 0)
					return; // no updates
				if (ci.List != null && ci.List.Count > 0)
				{
					// Display text is turned into its database value; text matching no entry is
					// stored as typed.
					int listIndex = ci.List.FindDisplayNameIndex(ss);
					if (listIndex >= 0)
						ss = ci.List.GetDatabaseValue(listIndex);
				}
				try
				{
					if (ce.ColumnInfo.DataType == ColumnDataType.MF_String ||
						ce.ColumnInfo.DataType == ColumnDataType.MF_Text)
					{
						// An empty string stays null only when the column was already null, so
						// clearing a text column that had a value stores "".
						if (ss.Length == 0 && ce.Value == null)
							ss = null;
						ce.Value = ss;
					}
					else
					{
						// For non-text types an empty entry means null.
						if (ss == "" ) ss = null;
						ce.Value = ss;
					}
					// Exceptions from TextChanging handlers are swallowed so they can't block the
					// refresh.
					try { if (cr != null) cr.Invoke(StepName); }
					catch { }
					RefreshColumn(StepName);
				}
				catch (Exception ex)
				{
					if (realizingChanges)
					{
						// During RealizeChanges the editor is refreshed to show the stored value
						// and the pass is flagged as failed; the exception is rethrown either way,
						// naming the data type and the column.
						RefreshColumn(StepName);
						errorsInData = true;
					}
					throw new Exception("Error in saving the contents for the "
						+ EnumDescription<ColumnDataType>.GetDisplayName(ci.DataType) + " column \""
						+ ci.DisplayName + "\".  " + ex.Message);
				}
			}
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public object GetStepEditValue(string SessionID, string StepName)
		{
			// Blob columns expose no edit value.
			if (item.ObjectInfo.HasColumn(StepName)
				&& item.ObjectInfo[StepName].DataType != ColumnDataType.MF_BlobData)
				return item[StepName].Value;
			return null;
		}

		/// <summary>
		/// See above for documentation.
		/// </summary>
		public bool InputEnabled { get { return true; } }

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the panels and steps are disposed with
			// the control's children by the base class.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// AutoScaleMode None leaves layout to the DPI-based sizes computed in code; 453 x 340 is
		/// the starting size the content panel copies.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = false;
			this.Name = "EDEditor";
			this.Size = new System.Drawing.Size(453, 340);
			this.ResumeLayout(false);
		}

		#endregion

		#region Helper class

		/// <summary>
		/// Column panel created by RemakeLayout. It paints its parent's background when transparent
		/// and forwards handler calls to its grandparent, which is the EDEditor that owns content;
		/// when detached it returns null, or true for InputEnabled.
		/// </summary>
		private class pnlED : System.Windows.Forms.Panel, MFPaint, IClientStepEventHandler
		{
			public pnlED()
				: base()
			{
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			}
			public void Paint(System.Windows.Forms.PaintEventArgs pe, System.Drawing.Point Offset, System.Windows.Forms.Control Control)
			{
				// RemakeLayout sets panels to Transparent, so normally the parent's background is
				// drawn; otherwise only the clip rectangle is filled.
				if (this.BackColor == Color.Transparent)
				{
					FormUI.DrawBackgroundOfParent(Control, pe.Graphics);
				}
				else
				{
					pe.Graphics.FillRectangle(GraphicCache.GetBrush(this.BackColor), pe.ClipRectangle);
				}
			}
			public void ButtonClick(string SessionID, string StepName)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					((IClientStepEventHandler)(this.Parent.Parent)).ButtonClick(SessionID, StepName);
				}
			}
			public void LinkClick(string SessionID, string StepName)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					((IClientStepEventHandler)(this.Parent.Parent)).LinkClick(SessionID, StepName);
				}
			}
			public void KeyNavigation(Control StepOrGrid, KeyEventArgs e)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					((IClientStepEventHandler)(this.Parent.Parent)).KeyNavigation(StepOrGrid, e);
				}
			}
			public void GridActionRequest(string SessionID, string StepName, GridActionRequest Request)
			{
				// not supported
			}
			public void ClientStepKeyPressed(ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e)
			{
				// noop
			}
			public void FocusChanged(string SessionID, string StepName)
			{
				// no-op
			}
			public GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName, GridStyle Style, int Row, int Column)
			{
				// none
				return null;
			}
			public StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					return ((IClientStepEventHandler)(this.Parent.Parent)).GetStepDisplayValue(SessionID, StepName);
				}
				else return null;
			}
			public object GetStepProperty(string SessionID, string StepName, string PropertyName)
			{
				return null;
			}
			public List<RunningListEntry> GetStepListValues(string SessionID, string StepName)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					return ((IClientStepEventHandler)(this.Parent.Parent)).GetStepListValues(SessionID, StepName);
				}
				else return null;
			}
			public void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value)
			{
				// none
			}
			public void SetStepValue(string SessionID, string StepName, object Value)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					((IClientStepEventHandler)(this.Parent.Parent)).SetStepValue(SessionID, StepName, Value);
				}
			}
			public object GetStepEditValue(string SessionID, string StepName)
			{
				if (this.Parent != null && this.Parent.Parent != null)
				{
					return ((IClientStepEventHandler)(this.Parent.Parent)).GetStepEditValue(SessionID, StepName);
				}
				else return null;
			}
			public bool InputEnabled
			{
				get
				{
					if (this.Parent != null && this.Parent.Parent != null)
					{
						return ((IClientStepEventHandler)(this.Parent.Parent)).InputEnabled;
					}
					else return true;
				}
			}
		}

		#endregion
	}
}
