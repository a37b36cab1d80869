/*
 * Copies chosen visual properties from one source control snapshot onto a set of selected designer
 * controls, showing the result live while the dialog is open. The constructor snapshots every
 * target into originalSettings, sets up the checkboxes for the source's control type, and then
 * runs one preview. After that, each checkbox change calls ApplyStyles. ApplyStyles rewrites every
 * property group on every target, taking it either from the source or from that target's original
 * snapshot, so unchecking a box undoes that group. Cancel restores all snapshots; OK keeps what is
 * already applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// OK and Cancel both clear task, pasteFrom and pasteTo before closing, so an instance handles
	/// a single paste operation.
	/// </summary>
	public class frmPasteStyle : Form
	{
		//Private variables
		private MFControl pasteFrom;
		private List<Control> pasteTo;
		/// <summary>
		/// Snapshot of each target taken before anything is pasted; ApplyStyles reads it whenever a
		/// box is unchecked or on reset. A control listed twice in SelectedControls makes
		/// Dictionary.Add throw in the constructor.
		/// </summary>
		private Dictionary<Control,MFControl> originalSettings;

		private TaskDesigner task;
		/// <summary>
		/// True while checkboxes are being set from code, so each CheckedChanged does not trigger
		/// its own preview; the batch is applied once afterwards.
		/// </summary>
		private bool holdPreview;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.CheckBox chkStyle;
		private System.Windows.Forms.CheckBox chkForeColors;
		private System.Windows.Forms.CheckBox chkBackColors;
		private System.Windows.Forms.CheckBox chkSize;
		private System.Windows.Forms.CheckBox chkImages;
		private System.Windows.Forms.CheckBox chkFont;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnDeselectAll;
		private System.Windows.Forms.Button btnSelectAll;
		private Help.MFHelpButton mfHelpButton1;
		private CheckBox chkAnchoring;

		public frmPasteStyle(MFControl PasteStyleFrom, List<Control> SelectedControls, TaskDesigner Task)
		{
			//Initialize a form. Add needed properties to the form.
			InitializeComponent();

			// The source's ControlType decides which checkboxes are enabled and checked by
			// default, and it is read for every pasted value.
			pasteFrom = PasteStyleFrom;
			task = Task;

			pasteTo = new List<Control>();
			originalSettings = new Dictionary<Control, MFControl>();

			foreach(Control c in SelectedControls)
			{
				pasteTo.Add(c);
				// Each snapshot is taken before the first ApplyStyles call, so it holds the
				// target's state from before the paste.
				originalSettings.Add(c, new MFControl(c));
			}

			try
			{
				// Setting Checked below raises CheckedChanged; the finally block clears the flag
				// even if configuration throws.
				holdPreview = true;
				// Only a source step whose style is Data or Store_Data qualifies for default
				// sizing.
				bool okForSize = pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Step && 
					(pasteFrom.StepStyle == TelleRa.ScreenDesign.StepStyle.Data ||
					pasteFrom.StepStyle == TelleRa.ScreenDesign.StepStyle.Store_Data);
				bool allDataSteps = true;

				// Stops at the first target that is not a Data or Store_Data ClientStep. Example:
				// source is a Data step and the targets are a Data step and a Shape; the loop
				// breaks on the Shape, so Sizing starts unchecked.
				if(okForSize) //check all controls for data/store data steps -> need dialogs to be same size for this to work.
				{
					foreach(Control c in pasteTo)
					{
						if(c is ClientStep)
						{
							if(((ClientStep)c).Style == TelleRa.ScreenDesign.StepStyle.Data ||
								((ClientStep)c).Style == TelleRa.ScreenDesign.StepStyle.Store_Data)
								continue; //look good
							else
							{
								allDataSteps = false;
								break;
							}
						}				
						else
						{
							allDataSteps = false;
							break;
						}
					}
				
				}


				//config checkboxes
				switch(pasteFrom.ControlType)
				{
					// Grid sources disable the color and image boxes, and the lines below then
					// leave those boxes unchecked. GroupBox sources disable Style. Other types
					// keep the designer defaults.
					case TelleRa.ScreenDesign.ControlType.Grid:
						chkStyle.Text = "Grid Style";
						chkBackColors.Enabled = false;
						chkForeColors.Enabled = false;
						chkImages.Enabled = false;
						break;
					case TelleRa.ScreenDesign.ControlType.Step:
						chkStyle.Text = "Step Style";
						break;
					case TelleRa.ScreenDesign.ControlType.Shape:
						chkStyle.Text = "Tool Style";
						break;
					case TelleRa.ScreenDesign.ControlType.GroupBox:
						chkStyle.Enabled = false; //no panel style
						break;

				}

				// Sizing defaults on only when the source and every target are data-type steps.
				chkSize.Checked = okForSize && allDataSteps;
				chkBackColors.Checked = chkBackColors.Enabled;
				chkForeColors.Checked = chkForeColors.Enabled;
				chkFont.Checked = true;
				chkImages.Checked = chkImages.Enabled;
				// Style defaults on only for grid sources or data-type step sources, and only if
				// the box is still enabled.
				if(chkStyle.Enabled && (pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Grid || okForSize))
					chkStyle.Checked = true;
				else
					chkStyle.Checked = false;
				// Anchoring starts unchecked, so targets keep their own anchors until the user
				// opts in.
				chkAnchoring.Checked = false; //false so we don't drag them around
			}
			finally
			{
				holdPreview = false;
			}
	
			// First preview, run only after holdPreview is cleared, using the default selections
			// set above.
			ApplyStyles(false);
		}

		
		//Undocumented private methods
		private void ApplyStyles(bool Reset)
		{
			// Each property group is written on every call, from pasteFrom when its box is checked
			// and Reset is false, otherwise from the snapshot. The result therefore depends only
			// on the current checkboxes and not on earlier previews. Reset=true restores every
			// target.
			MFControl mfcSettings = null;
			foreach(Control targetControl in pasteTo)
			{
				try
				{
					//Get original settings -- these will always get reapplied, even if we are only pasting some stuff... this is so a "reset" will completely reset it
					mfcSettings = null;
					try
					{
						// The indexer throws for a control with no snapshot; the empty catch
						// leaves null, and that target is skipped.
						mfcSettings = originalSettings[targetControl];
					}
					catch{} //control was changed

					if(mfcSettings == null)
						continue; //skip this one

					// Unlike the constructor's check, this accepts any ClientStep target when the
					// source is a step, whatever its step style. It gates the Edit colors,
					// ImageDown and the step style fields.
					bool okForSize = targetControl is ClientStep && pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Step;

					//for shapes and steps - fetch override settings
					Type targetType = typeof(ClientStep);
					if(targetControl is Shape)
						targetType = typeof(Shape);
					else if(targetControl is ClientGrid)
						targetType = typeof(ClientGrid);
					else if(targetControl is TelleRa.DotNet.Controls.GroupBox)
						targetType = typeof(TelleRa.DotNet.Controls.GroupBox);

					PropertyDescriptorCollection props;

					props = TypeDescriptor.GetProperties(targetType);

					if(chkAnchoring.Checked && !Reset)
						targetControl.Anchor = pasteFrom.Anchoring;
					else
						targetControl.Anchor = mfcSettings.Anchoring;

					// Copies the source's stored Width and Height, not its location.
					if(chkSize.Checked && !Reset)
						targetControl.Size = new System.Drawing.Size(pasteFrom.Width, pasteFrom.Height);
					else
						targetControl.Size = new System.Drawing.Size(mfcSettings.Width, mfcSettings.Height);

					if(chkFont.Checked && !Reset)
						targetControl.Font = pasteFrom.Font;
					else
						targetControl.Font = mfcSettings.Font;

					// Pasted back colors reach only steps and shapes. When unchecked, BackColor is
					// still restored for every target type, but the blend only for steps and
					// shapes.
					if(chkBackColors.Checked && !Reset)
					{
						if(targetControl is ClientStep || targetControl is Shape)
						{
							targetControl.BackColor = pasteFrom.BackColor;
							props["BackColorBlend"].SetValue(targetControl, pasteFrom.BackColorBlend);
						}

						if(okForSize)
							((ClientStep)targetControl).EditBackColor = pasteFrom.EditBackColor;
					}
					else
					{
						targetControl.BackColor = mfcSettings.BackColor;
						if(targetControl is ClientStep || targetControl is Shape)
							props["BackColorBlend"].SetValue(targetControl, mfcSettings.BackColorBlend);
						if(okForSize)
							((ClientStep)targetControl).EditBackColor = mfcSettings.EditBackColor;
					}
				
					if(chkForeColors.Checked && !Reset)
					{
						targetControl.ForeColor = pasteFrom.ForeColor;
						
						if(okForSize)
						{
							((ClientStep)targetControl).EditForeColor = pasteFrom.EditForeColor;
							((ClientStep)targetControl).EditBorderColor = pasteFrom.EditBorderColor;
						}
					}
					else
					{
						targetControl.ForeColor = mfcSettings.ForeColor;
						if(okForSize)
						{
							((ClientStep)targetControl).EditForeColor = mfcSettings.EditForeColor;
							((ClientStep)targetControl).EditBorderColor = mfcSettings.EditBorderColor;
						}
					}

					if(chkImages.Checked && !Reset)
					{
						if(targetControl is ClientStep || targetControl is Shape)
						{
							// An image is pasted only from a step or shape source onto a step or
							// shape target.
							if(pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Step || pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Shape)
								props["Image"].SetValue(targetControl, pasteFrom.Image == null ? null : pasteFrom.Image);
						}
						
						if(okForSize)
							((ClientStep)targetControl).ImageDown = pasteFrom.ImageDown;
					}
					else
					{
						if(targetControl is ClientStep || targetControl is Shape)
							props["Image"].SetValue(targetControl, mfcSettings.Image == null ? null : mfcSettings.Image);
						if(okForSize)
							((ClientStep)targetControl).ImageDown = mfcSettings.ImageDown;
					}

					// When Style is unchecked or on reset, grids, shapes and steps get their style
					// fields back from the snapshot, under the same type pairings as the paste.
					if(chkStyle.Checked && !Reset)
					{
						// Grid style is pasted only when the source name exists in the task's
						// library steps, since compatibility is checked against that step's grid
						// definition.
						if(targetControl is ClientGrid && pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Grid && task.Task.LibrarySteps.HasStepName(pasteFrom.Name))
						{
							//this is a bit tricky... the grid style is semantically bound to the correct compatibile grid definition - so we need to update it each time one changes
							if(((ClientGrid)targetControl).GridDefinition.IsCompatible(task.Task.LibrarySteps[pasteFrom.Name].Attributes.GridDefinition))
								((ClientGrid)targetControl).GridStyle = pasteFrom.GridStyle.Clone();
							else
							{
								//incompatible...
								//copy what we can.
								GridStyle gs = new GridStyle(((ClientGrid)targetControl).GridDefinition);
								GridStyle source = pasteFrom.GridStyle;
								gs.AllowColumnResizing = source.AllowColumnResizing;
								gs.AllowRowDragging = source.AllowRowDragging;
								gs.AllowSorting = source.AllowSorting;
								gs.SetColors(source.UnusedAreaColor, source.BackgroundColor, source.AlternateColor, source.TextColor, source.HighlightColor,
									source.HighlightTextColor, source.FixedRowColorLight, source.FixedRowColorDark, source.FixedRowTextColor, source.GridLinesColor);
								gs.DataRowHeight = source.DataRowHeight;
								
								// Failures while copying per-column styles are ignored, so the
								// remaining grid settings are still applied.
								try
								{
									GridDefinition sourceGrid = task.Task.LibrarySteps[pasteFrom.Name].Attributes.GridDefinition;
									GridDefinition destGrid = ((ClientGrid)targetControl).GridDefinition;

									//if total data columns is the same, copy styles from one to the other
									gs.UpdateDataStyles(sourceGrid, destGrid); //this pastes styles for matching data columns, regardless of compatibility. This also totally depends on the task errortolerance at time of styling....

								}
								catch
								{
									//whatever
								}

								// ExtendedColumn is kept only if it fits the new style's column
								// count. Example: a source value of 5 on a target with 3 columns
								// leaves the new style's own value.
								if(source.ExtendedColumn <= gs.ColumnCount)
									gs.ExtendedColumn = source.ExtendedColumn;
								gs.ShowBorder = source.ShowBorder;
								gs.ShowCellFocus = source.ShowCellFocus;
								gs.ShowHeader = source.ShowHeader;
								gs.ShowHighlightedRow = source.ShowHighlightedRow;
								gs.ShowHorizontalGridLines = source.ShowHorizontalGridLines;
								gs.ShowVerticalGridLines = source.ShowVerticalGridLines;
								((ClientGrid)targetControl).GridStyle = gs;
							}
						}
						else if(targetControl is Shape && pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Shape)
						{
							((Shape)targetControl).Style = pasteFrom.ShapeStyle;
							((Shape)targetControl).LineWidth = pasteFrom.LineWidth;
							((Shape)targetControl).CornerWidth = pasteFrom.CornerWidth;
						}
						else if(okForSize)
						{
							((ClientStep)targetControl).Style = pasteFrom.StepStyle;
							((ClientStep)targetControl).LabelPosition = pasteFrom.LabelPosition;
							((ClientStep)targetControl).LabelAlignment = pasteFrom.LabelAlignment;
							((ClientStep)targetControl).LabelWidth = pasteFrom.LabelWidth;
							((ClientStep)targetControl).CornerWidth = pasteFrom.CornerWidth;
							((ClientStep)targetControl).LineWidth = pasteFrom.LineWidth;
						}
					}
					else if(targetControl is ClientGrid && pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Grid)
						((ClientGrid)targetControl).GridStyle = mfcSettings.GridStyle;
					else if(targetControl is Shape && pasteFrom.ControlType == TelleRa.ScreenDesign.ControlType.Shape)
					{
						((Shape)targetControl).Style = mfcSettings.ShapeStyle;
						((Shape)targetControl).LineWidth = mfcSettings.LineWidth;
						((Shape)targetControl).CornerWidth = mfcSettings.CornerWidth;
					}
					else if(okForSize)
					{
						((ClientStep)targetControl).Style = mfcSettings.StepStyle;
						((ClientStep)targetControl).LabelPosition = mfcSettings.LabelPosition;
						((ClientStep)targetControl).LabelAlignment = mfcSettings.LabelAlignment;
						((ClientStep)targetControl).LabelWidth = mfcSettings.LabelWidth;
						((ClientStep)targetControl).CornerWidth = mfcSettings.CornerWidth;
						((ClientStep)targetControl).LineWidth = mfcSettings.LineWidth;
					}
			
				}
				catch(Exception ex)
				{
					// The error is reported for this target and the loop continues with the next
					// one.
					Err.ShowError(this, "Unexpected error in pasting styles: " + ex.Message);
				}
		
			}
		}
		
		//Private events
		private void chkProperty_CheckedChanged(object sender, EventArgs e)
		{
			// Skips previews while code is changing checkboxes in bulk.
			if(holdPreview)
				return; //not yet

			ApplyStyles(false);

			if(sender == chkStyle)
				ApplyStyles(false);
				
		}

		/// <summary>
		/// Shared by Select All and Deselect All; the sender decides the Checked value. Only
		/// enabled boxes in tableLayoutPanel1 change, so disabled ones keep their state. One
		/// ApplyStyles call follows the batch.
		/// </summary>
		private void btnSelectAll_Click(object sender, EventArgs e)
		{
			try
			{
				holdPreview = true;
				foreach(Control c in tableLayoutPanel1.Controls)
				{
					if(c is CheckBox && c.Enabled)
						((CheckBox)c).Checked = (sender == btnSelectAll);
				}
			}
			finally
			{
				holdPreview = false;
			}
			ApplyStyles(false);
		}
		/// <summary>
		/// Restores from the snapshots before clearing references, because ApplyStyles reads
		/// pasteTo and pasteFrom.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			ApplyStyles(true); //revert			
			task = null;
			pasteFrom = null;
			pasteTo = null;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Nothing is applied here, because the targets already hold the last preview.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			//styles are applied as you are clicking things...
			task = null;
			pasteFrom = null;
			pasteTo = null;
			DialogResult = DialogResult.OK;
			Close();
		
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Releases designer-created components only when disposing is true, then defers to the
		/// base form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.btnDeselectAll = new System.Windows.Forms.Button();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mfHelpButton1 = new TelleRa.Help.MFHelpButton();
			this.chkForeColors = new System.Windows.Forms.CheckBox();
			this.chkBackColors = new System.Windows.Forms.CheckBox();
			this.chkSize = new System.Windows.Forms.CheckBox();
			this.chkImages = new System.Windows.Forms.CheckBox();
			this.chkFont = new System.Windows.Forms.CheckBox();
			this.chkAnchoring = new System.Windows.Forms.CheckBox();
			this.chkStyle = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkForeColors, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.chkBackColors, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.chkSize, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkImages, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.chkFont, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.chkAnchoring, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.chkStyle, 0, 6);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(348, 182);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.btnDeselectAll, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.btnSelectAll, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.mfHelpButton1, 0, 4);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(260, 0);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 7);
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(88, 140);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// btnDeselectAll
			// 
			this.btnDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeselectAll.AutoSize = true;
			this.btnDeselectAll.BackColor = System.Drawing.SystemColors.Control;
			this.btnDeselectAll.Location = new System.Drawing.Point(3, 84);
			this.btnDeselectAll.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnDeselectAll.Name = "btnDeselectAll";
			this.btnDeselectAll.Size = new System.Drawing.Size(85, 25);
			this.btnDeselectAll.TabIndex = 3;
			this.btnDeselectAll.Text = "&Deselect All";
			this.btnDeselectAll.UseVisualStyleBackColor = false;
			this.btnDeselectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnSelectAll
			// 
			this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectAll.AutoSize = true;
			this.btnSelectAll.BackColor = System.Drawing.SystemColors.Control;
			this.btnSelectAll.Location = new System.Drawing.Point(3, 56);
			this.btnSelectAll.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Size = new System.Drawing.Size(85, 25);
			this.btnSelectAll.TabIndex = 2;
			this.btnSelectAll.Text = "Select &All";
			this.btnSelectAll.UseVisualStyleBackColor = false;
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.AutoSize = true;
			this.btnOK.BackColor = System.Drawing.SystemColors.Control;
			this.btnOK.Location = new System.Drawing.Point(3, 0);
			this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(85, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.AutoSize = true;
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(3, 28);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(85, 25);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// mfHelpButton1
			// 
			this.mfHelpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mfHelpButton1.AutoSize = true;
			this.mfHelpButton1.BackColor = System.Drawing.SystemColors.Control;
			this.mfHelpButton1.HelpID = "PASTE_STYLE";
			this.mfHelpButton1.Location = new System.Drawing.Point(3, 112);
			this.mfHelpButton1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.mfHelpButton1.Name = "mfHelpButton1";
			this.mfHelpButton1.Size = new System.Drawing.Size(85, 25);
			this.mfHelpButton1.TabIndex = 4;
			this.mfHelpButton1.Text = "&Help";
			this.mfHelpButton1.UseVisualStyleBackColor = true;
			// 
			// chkForeColors
			// 
			this.chkForeColors.AutoSize = true;
			this.chkForeColors.Location = new System.Drawing.Point(3, 48);
			this.chkForeColors.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkForeColors.Name = "chkForeColors";
			this.chkForeColors.Size = new System.Drawing.Size(125, 19);
			this.chkForeColors.TabIndex = 2;
			this.chkForeColors.Text = "&Foreground Colors";
			this.chkForeColors.UseVisualStyleBackColor = true;
			this.chkForeColors.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkBackColors
			// 
			this.chkBackColors.AutoSize = true;
			this.chkBackColors.Location = new System.Drawing.Point(3, 25);
			this.chkBackColors.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkBackColors.Name = "chkBackColors";
			this.chkBackColors.Size = new System.Drawing.Size(127, 19);
			this.chkBackColors.TabIndex = 1;
			this.chkBackColors.Text = "&Background Colors";
			this.chkBackColors.UseVisualStyleBackColor = true;
			this.chkBackColors.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkSize
			// 
			this.chkSize.AutoSize = true;
			this.chkSize.Location = new System.Drawing.Point(3, 2);
			this.chkSize.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkSize.Name = "chkSize";
			this.chkSize.Size = new System.Drawing.Size(57, 19);
			this.chkSize.TabIndex = 0;
			this.chkSize.Text = "&Sizing";
			this.chkSize.UseVisualStyleBackColor = true;
			this.chkSize.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkImages
			// 
			this.chkImages.AutoSize = true;
			this.chkImages.Location = new System.Drawing.Point(3, 94);
			this.chkImages.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkImages.Name = "chkImages";
			this.chkImages.Size = new System.Drawing.Size(64, 19);
			this.chkImages.TabIndex = 4;
			this.chkImages.Text = "&Images";
			this.chkImages.UseVisualStyleBackColor = true;
			this.chkImages.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkFont
			// 
			this.chkFont.AutoSize = true;
			this.chkFont.Location = new System.Drawing.Point(3, 71);
			this.chkFont.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkFont.Name = "chkFont";
			this.chkFont.Size = new System.Drawing.Size(50, 19);
			this.chkFont.TabIndex = 3;
			this.chkFont.Text = "F&ont";
			this.chkFont.UseVisualStyleBackColor = true;
			this.chkFont.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkAnchoring
			// 
			this.chkAnchoring.AutoSize = true;
			this.chkAnchoring.Location = new System.Drawing.Point(3, 117);
			this.chkAnchoring.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkAnchoring.Name = "chkAnchoring";
			this.chkAnchoring.Size = new System.Drawing.Size(82, 19);
			this.chkAnchoring.TabIndex = 5;
			this.chkAnchoring.Text = "A&nchoring";
			this.chkAnchoring.UseVisualStyleBackColor = true;
			this.chkAnchoring.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// chkStyle
			// 
			this.chkStyle.AutoSize = true;
			this.chkStyle.Location = new System.Drawing.Point(3, 140);
			this.chkStyle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkStyle.Name = "chkStyle";
			this.chkStyle.Size = new System.Drawing.Size(51, 19);
			this.chkStyle.TabIndex = 6;
			this.chkStyle.Text = "S&tyle";
			this.chkStyle.UseVisualStyleBackColor = true;
			this.chkStyle.CheckedChanged += new System.EventHandler(this.chkProperty_CheckedChanged);
			// 
			// frmPasteStyle
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(362, 196);
			this.ControlBox = false;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmPasteStyle";
			this.Padding = new System.Windows.Forms.Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Paste Style";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmPasteStyle_Paint);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Paints the form background through the shared FormUI helper on every Paint.
		/// </summary>
		private void frmPasteStyle_Paint(object sender, PaintEventArgs e)
		{
			FormUI.DrawBackground(this, e.Graphics);
		}
	}
}
