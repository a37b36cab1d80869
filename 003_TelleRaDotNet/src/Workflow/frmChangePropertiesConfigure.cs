/*
 * Edits the list of property changes for a workflow step, where each grid row pairs a target step
 * (column 1), a property type (column 2) and a value (column 3). The constructor decodes the
 * workflow's Parameters into grid rows, and grid events drive editing: BeforeEditCell narrows the
 * property list to what the row's step supports and opens a True/False menu, a color chooser
 * drop-down or a grid style dialog for the value. Each pop-up keeps the edited cell as a
 * Point(column, row) in its Tag until the choice is written back with ChangeCellValue.
 * DrawGridCell paints every data cell itself. On OK, RealizeChanges validates every row and
 * replaces Parameters only if all rows pass and at least one change exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

// TelleRa Namespaces
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;
using MFPropertyType = TelleRa.Workflow.PropertyType;
using ResultType = TelleRa.AppRuntime.ResultType;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configure Change Properties step arguments.
	/// </summary>
	public class frmChangePropertiesConfigure : Form, System.Windows.Forms.Design.IWindowsFormsEditorService
	{
		/// <summary>
		/// Source and destination of the configuration; its ParentTask.LibrarySteps resolves step
		/// names and their input types for validation and for the property list.
		/// </summary>
		private TelleRa.DotNet.Authoring.LibraryWorkflow workflow;
		/// <summary>
		/// Created on the first color edit and reused afterwards; its Tag holds the target cell
		/// until CloseDropDown writes the chosen color back.
		/// </summary>
		private ToolStripDropDown colorFormatDropDownEdit;
		/// <summary>
		/// Combo editor for the property column; its item list is replaced before each edit so that
		/// it only offers properties valid for that row's step.
		/// </summary>
		private GridComboColumnEditor<TelleRa.Workflow.PropertyType> propertyEditor;
		/// <summary>
		/// Shared pop-up for the boolean properties (Action, Runtime, Visible); its Tag records
		/// which cell a click should update.
		/// </summary>
		private ContextMenuStrip boolDropDown = new ContextMenuStrip();

		/// <summary>
		/// Creates a new Change Properties configure window.
		/// </summary>
		/// <param name="Workflow">The workflow.  Internally, this is the same as the WorkflowTask.</param>
		public frmChangePropertiesConfigure(LibraryWorkflow Workflow)
		{
			// Must run first, because the code below uses gridChanges, which it creates.
			this.InitializeComponent();
			this.workflow = Workflow;
			// Starts with an empty list; gridChanges_BeforeEditCell fills it from
			// GetValidPropertiesForStep each time the property column is edited.
			propertyEditor = new GridComboColumnEditor<TelleRa.Workflow.PropertyType>(false, new List<ListEntry<TelleRa.Workflow.PropertyType>>(), false);
			// Column 0 holds the drag handle and gets no editor.
			gridChanges.AddEditor(2, propertyEditor);
            gridChanges.AddEditor(1, new GridColumnStepDropdown(workflow.TaskDesigner, false, false, true, true, false));
            gridChanges.AddEditor(3, new GridTextColumnEditor(false)); // So the value column isn't read-only
			boolDropDown.Items.Add("(Default)");
			boolDropDown.Items.Add("True");
			boolDropDown.Items.Add("False");
			boolDropDown.ShowCheckMargin = false;
			boolDropDown.ShowImageMargin = false;
			// Clicks are turned into cell values by boolDropDown_ItemClicked, using the position
			// stored in Tag.
			boolDropDown.ItemClicked += new ToolStripItemClickedEventHandler(boolDropDown_ItemClicked);
			// Parse existing configuration
			ChangePropertiesConfig Config = ChangePropertiesConfig.GetConfig(Workflow.Parameters);
			// Each entry is read as an object[]: [0] the property type, [1] the step name, [2] the
			// value (null means default).
			int Changes = Config.Count;
			List<object[]> ChangesList = new List<object[]>();
			for (uint i = 0; i < Changes; i++)
			{
				object[] Change = Config.GetEntry(i);
				// Four slots, one per grid column; slot 0 is left null because column 0 only shows
				// the drag handle.
				object[] GridRow = new object[4];
				// Names that fail Utility.IsStep are passed through MakeStepName, and names that
				// pass are kept as they are; RealizeChanges converts them back with
				// ConvertStepName before saving.
				if (!Utility.IsStep(Change[1].ToString()))
					GridRow[1] = Utility.MakeStepName(Change[1].ToString());
				else
					GridRow[1] = Change[1].ToString();
				MFPropertyType MyType = (MFPropertyType)Change[0];
				// Boolean properties can be stored as ints, so they become bool here (1 becomes
				// true, 0 false); RealizeChanges only accepts bool or null for these types, and
				// DrawGridCell only prints True/False for a bool.
				if ((Change[2] != null) && (Change[2] is int))
				{
					switch (MyType)
					{
						case MFPropertyType.Action:
						case MFPropertyType.Runtime:
						case MFPropertyType.Visible:
							GridRow[3] = Convert.ToBoolean(Change[2]);
							break;
						default:
							GridRow[3] = Change[2];
							break;
					}
				}
				else
				{
					GridRow[3] = Change[2];
				}
				GridRow[2] = Change[0];
				ChangesList.Add(GridRow);
			}
			// All decoded rows replace the grid contents in one call.
			gridChanges.ChangeData(ChangesList);
		}

		/// <summary>
		/// Writes the boolean menu choice into the cell that BeforeEditCell stored in
		/// boolDropDown.Tag.
		/// </summary>
		private void boolDropDown_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			Point Sender;
			// The Point holds X as the column and Y as the row, so the calls below pass (Y, X).
			// Without a Point in Tag the click changes nothing.
			if (boolDropDown.Tag is Point)
				Sender = (Point)boolDropDown.Tag;
			else
				return;
			try
			{
				// "(Default)" stores null, which RealizeChanges accepts and DrawGridCell draws as
				// gray "(Default)".
				if (e.ClickedItem.Text == "(Default)")
				{
					gridChanges.ChangeCellValue(Sender.Y, Sender.X, null);
				}
				else
				{
					// The item texts are "True" and "False", which Convert.ToBoolean parses
					// directly.
					bool Value = Convert.ToBoolean(e.ClickedItem.Text);
					gridChanges.ChangeCellValue(Sender.Y, Sender.X, Value);
				}
			}
			catch
			{ // Just paranoid
				// Any failure leaves the cell at default (null) rather than at a partial value.
				gridChanges.ChangeCellValue(Sender.Y, Sender.X, null);
			}
		}

		/// <summary>
		/// Builds a new configuration from the grid rows and stores it in workflow.Parameters. On
		/// the first invalid row it throws an Exception whose message names the 1-based row, and
		/// btnOK_Click shows that message; Parameters is then left unchanged.
		/// </summary>
		private void RealizeChanges()
		{
			// Rows are added to a config obtained with a null source, not to the one loaded in the
			// constructor.
			ChangePropertiesConfig Config = ChangePropertiesConfig.GetConfig(null);
			// gridChanges has one more row right now than what is the truth
			for (int i = 0, total = gridChanges.TotalRows - 1; i < total; i++)
			{
				// The loop stops at TotalRows - 1 so the trailing add-new prompt row is never
				// read; for example, with three real changes TotalRows is 4 and rows 0 to 2 are
				// read.
				object[] GridRow = gridChanges.GetRowDataAt(i);
				// Rows lacking a step string or a property type are skipped without an error.
				if ((GridRow[1] is string) && (GridRow[2] is TelleRa.Workflow.PropertyType))
				{
					TelleRa.Workflow.PropertyType PropType = (TelleRa.Workflow.PropertyType)GridRow[2];
					string StepName = Utility.ConvertStepName((string)GridRow[1]);

					if (!workflow.ParentTask.LibrarySteps.HasStepName(StepName))
					{
						throw new Exception("The step name \"" + StepName + "\" referred to in row " + (i + 1).ToString() + " is not a valid step.");
					}
					// The step's input type is needed again later, for the Grid Style check.
					ResultType StepResultType = workflow.ParentTask.LibrarySteps[StepName].InputType;
					object NewValue = GridRow[3];

					// Before adding, check to make sure this value is valid for this property and input type
					bool ValidType = false;
					// The property must be one that GetValidPropertiesForStep offers for this
					// step. A row whose step was changed after its property was picked fails here;
					// for example, Caption on a multi-value grid step.
					List<ListEntry<TelleRa.Workflow.PropertyType>> ValidPropertyTypes = GetValidPropertiesForStep(StepName);
					foreach (ListEntry<TelleRa.Workflow.PropertyType> TypeEntry in ValidPropertyTypes)
					{
						if (TypeEntry.Value == PropType)
						{
							ValidType = true;
							break;
						}
					}
					if (!ValidType)
					{
						// Selecting the row before throwing leaves the offending row current while
						// the message is shown.
						gridChanges.CurrentRow = i;
						throw new Exception("The property on row " + (i + 1).ToString() + " is not a valid dynamic property for this type of step.  Please select a valid property from the list.");
					}

					#region Validate each type of property's data type
					switch (PropType)
					{
						case MFPropertyType.Action:
						case MFPropertyType.Runtime:
						case MFPropertyType.Visible:
							// Each value check below accepts null, meaning the property keeps its
							// default.
							if ((NewValue is bool) || (NewValue == null))
							{
								Config.AddEntry(PropType, StepName, NewValue);
							}
							else
							{
								gridChanges.CurrentRow = i;
								throw new Exception("The value on row " + (i + 1).ToString() + " is not a valid value for this type of property.");
							}
							break;
						case MFPropertyType.BackColor:
						case MFPropertyType.BackColorPressed:
						case MFPropertyType.ForeColor:
						case MFPropertyType.ImageBackColor:
						case MFPropertyType.ImageForeColor:
						case MFPropertyType.LineColor:
							if ((NewValue is Color) || (NewValue == null))
							{
								Config.AddEntry(PropType, StepName, NewValue);
							}
							else
							{
								gridChanges.CurrentRow = i;
								throw new Exception("The value on row " + (i + 1).ToString() + " is not a valid color.");
							}
							break;
						// A non-null caption must also pass ConfirmStepReferences against the
						// parent task, and its error text is appended to the row message.
						case MFPropertyType.Caption: // Label caption
							if ((NewValue is string) || (NewValue == null))
							{
								if (NewValue != null)
								{
									try
									{
										AuthoringUtility.ConfirmStepReferences(NewValue.ToString(), workflow.ParentTask, true);
									}
									catch (Exception e)
									{
										throw new Exception("The value on row " + (i + 1).ToString() + " contains an invalid step reference.  " + e.Message);
									}
								}
								Config.AddEntry(PropType, StepName, NewValue);
							}
							else
							{
								gridChanges.CurrentRow = i;
								throw new Exception("The value on row " + (i + 1).ToString() + " is not a valid label caption.");
							}
							break;
						case MFPropertyType.GridStyle:
							// Grid Style is checked against the input type here as well as by the
							// valid-property list above.
							if (StepResultType != ResultType.MultiValueGrid)
								throw new Exception("Grid Style is not a valid dynamic property for the step on row " + (i + 1).ToString() + ".  Grid Style is a property of a mult-value grid step and can only be used on those types of steps.");
							if ((NewValue is GridStyle) || (NewValue == null))
							{
								Config.AddEntry(PropType, StepName, NewValue);
							}
							else
							{
								gridChanges.CurrentRow = i;
								throw new Exception("The value on row " + (i + 1).ToString() + " is not a valid grid style.");
							}
							break;
					}
					#endregion
				}
				else
					continue;
			}
			// An empty result is an error, so pressing OK with no usable rows keeps the dialog
			// open.
			if (Config.Count == 0)
				throw new Exception("No property changes have been specified.");
			// Reached only when every row passed validation.
			workflow.Parameters = Config.SaveToBytes();
		}

		/// <summary>
		/// Any validation error is shown and the handler returns, so the dialog stays open and
		/// DialogResult is not set.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				RealizeChanges();
			}
			catch (Exception x)
			{
				Err.ShowError(this, "Error saving step property changes: " + x.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Closes without touching workflow.Parameters.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Returns true when this handler painted the cell and false to let the grid draw it. Row
		/// counts the header as row 0, so data row n is drawn at Row n + 1. Fixed cells are handled
		/// here only for column 0 of data rows.
		/// </summary>
		private bool gridChanges_DrawGridCell(InfoGrid Grid, System.Drawing.Graphics Graphics, int Row, int Col, System.Drawing.Rectangle DisplayRectangle, bool Fixed)
		{
			if (!Fixed || (Col == 0 && Row > 0))
			{
				InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, false, Grid.BackColor, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);
				// CurrentRow is a data index, hence the + 1. The value column is not highlighted.
				if ((Col != 3) && (Row == gridChanges.CurrentRow + 1)) // If it's the current row, and not the value column
				{
					Graphics.FillRectangle(UI.TransparentHighlight, DisplayRectangle);
				}
				object[] GridRow = Grid.GetRowDataAt(Row - 1); // Minus a row for headers
				if (Col == 0)
				{
					// With AllowAddNewRow, the last drawn row (Row == TotalRows) is the add-new
					// prompt row, which the grid draws itself.
					if ((gridChanges.AllowAddNewRow) && (Row == gridChanges.TotalRows))
						return false; // don't draw new row symbol here, it appears somewhere else on the grid.
					GeneralDesktopList.DrawDragHandle(Graphics, DisplayRectangle, Grid.BackColor);
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, false, Grid.ShowHorizontalGridLines, false, Grid.GridLineColor, Grid.GridLineFixedColor);
					return true;
				}
				else if (Col == 1)
				{
					// Empty step and property cells show gray placeholder text.
					if (GridRow[1] == null)
					{
						Graphics.DrawString("(Choose step)", Grid.Font, GraphicCache.GetBrush(Color.DimGray), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					}
					else
					{
						// Step names are displayed through ConvertStepName, the same conversion
						// RealizeChanges applies before saving.
						Graphics.DrawString(Utility.ConvertStepName((string)GridRow[1]), Grid.Font, GraphicCache.GetBrush(Color.Black), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					}
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, false, Grid.ShowHorizontalGridLines, Grid.ShowVerticalGridLines, Grid.GridLineColor, Grid.GridLineFixedColor);
					return true;
				}
				else if (Col == 2)
				{
					if (GridRow[2] == null)
					{
						Graphics.DrawString("(Choose property)", Grid.Font, GraphicCache.GetBrush(Color.DimGray), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					}
					else
					{
						Graphics.DrawString(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName((TelleRa.Workflow.PropertyType)GridRow[2]), Grid.Font, GraphicCache.GetBrush(Color.Black), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					}
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, false, Grid.ShowHorizontalGridLines, Grid.ShowVerticalGridLines, Grid.GridLineColor, Grid.GridLineFixedColor);
					return true;
				}
				else if (Col == 3)
				{
					object Element = GridRow[3];
					Rectangle DrawRect = DisplayRectangle;

					#region Draw drop down arrow
					Rectangle rectArrow = Rectangle.Empty;
					// Caption values are typed inline, so only the other property types get a
					// drop-down arrow, and only on the current row.
					TelleRa.Workflow.PropertyType PropType = (TelleRa.Workflow.PropertyType)GridRow[2];
					switch (PropType)
					{
						case MFPropertyType.Caption:
							// no arrow
							break;
						default:
							if (gridChanges.CurrentRow == Row - 1) // If current row...
							{
								// The arrow width scales with UI.CurrentDPI.Width; for example, a
								// width of 96 gives 96 × 0.175 = 16.8, which rounds to 17 pixels.
								int dropdownWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.175);
								// One pixel is taken off the width and height so the button stays
								// inside the cell borders.
								rectArrow = new Rectangle(DisplayRectangle.Right - dropdownWidth, DisplayRectangle.Top, dropdownWidth - 1, DisplayRectangle.Height - 1);
								// The text area shrinks by the arrow width so the value is not
								// drawn under the button.
								DrawRect.Size = new Size(DrawRect.Width - rectArrow.Width, DrawRect.Height);
							}
							break;
					}
					#endregion

					if (Element == null)
					{
						Graphics.DrawString("(Default)", Grid.Font, GraphicCache.GetBrush(Color.DimGray), DrawRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					else if (Element is bool)
					{
						Graphics.DrawString((bool)Element ? "True" : "False", Grid.Font, GraphicCache.GetBrush(Color.Black), DrawRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					else if (Element is Color)
					{
						// A color is drawn as a swatch inset by one pixel, with the outline one
						// pixel smaller so it lies on the filled area.
						Rectangle ColorRect = new Rectangle(DrawRect.Left + 1, DrawRect.Top + 1, DrawRect.Width - 3, DrawRect.Height - 3);
						Graphics.FillRectangle(GraphicCache.GetBrush((Color)Element), ColorRect);
						Graphics.DrawRectangle(GraphicCache.GetPen(Color.Black), new Rectangle(ColorRect.Left, ColorRect.Top, ColorRect.Width - 1, ColorRect.Height - 1));
					}
					else if (Element is GridStyle)
					{
						Graphics.DrawString("(Grid Style)", Grid.Font, GraphicCache.GetBrush(Color.Black), DrawRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					else if (Element is string)
					{
						Graphics.DrawString(Element.ToString(), Grid.Font, GraphicCache.GetBrush(Color.Black), DrawRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					// Borders cover the full cell, not the shrunken DrawRect, and are drawn before
					// the arrow glyph.
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, false, Grid.ShowHorizontalGridLines, Grid.ShowVerticalGridLines, Grid.GridLineColor, Grid.GridLineFixedColor);

					#region Render drop down glyph
					if (!rectArrow.IsEmpty)
					{
						System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.ComboBox.DropDownButton.Normal);
						renderer.DrawBackground(Graphics, rectArrow, rectArrow);
					}
					#endregion

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the chooser on every call, with the current color preselected. The form itself
		/// is passed to the chooser as the editor service, whose CloseDropDown writes the chosen
		/// color into the cell stored in Tag.
		/// </summary>
		private void ShowColorChooserDropDown(Control Control, Point LowerRight, Color CurrentColor, Point HitInfo)
		{
			if (colorFormatDropDownEdit == null)
			{
				colorFormatDropDownEdit = new ToolStripDropDown();
				colorFormatDropDownEdit.BackColor = Color.White;
				colorFormatDropDownEdit.ShowItemToolTips = false;
				colorFormatDropDownEdit.AutoSize = true;
			}

			// Clearing first keeps exactly one host at index 0, which is where CloseDropDown looks
			// for the chooser.
			colorFormatDropDownEdit.Items.Clear();

			ToolStripControlHost host = new ToolStripControlHost(new MFColorChooser(CurrentColor, this, null, null, false, false, true));
			host.AutoSize = true;
			host.Padding = new Padding(0, 0, 0, 0);
			host.Margin = new Padding(0, 0, 0, 0);

			colorFormatDropDownEdit.Items.Add(host);
			colorFormatDropDownEdit.Tag = HitInfo;

			Point MenuLocation;
			// An empty LowerRight anchors the drop-down at the control's bottom-right corner.
			// BelowLeft opens it below that point, extending to the left.
			if (LowerRight.IsEmpty)
				MenuLocation = new Point(Control.Width, Control.Height);
			else
				MenuLocation = LowerRight;
			colorFormatDropDownEdit.Show(Control, MenuLocation, ToolStripDropDownDirection.BelowLeft);
		}

		/// <summary>
		/// Get a list of properties that are valid for the given library step's input type
		/// </summary>
		/// <param name="StepName"></param>
		/// <returns></returns>
		private List<ListEntry<TelleRa.Workflow.PropertyType>> GetValidPropertiesForStep(string StepName)
		{
			// An unknown step name yields an empty list. Any known step gets Visible first and
			// Action second, and its input type decides what follows. Visible being the first
			// entry matters to gridChanges_NewRowAdded, which takes the first item as its default.
			List<ListEntry<TelleRa.Workflow.PropertyType>> Results = new List<ListEntry<TelleRa.Workflow.PropertyType>>();
			if (workflow.ParentTask.LibrarySteps.HasStepName(StepName))
			{
				ResultType InputType = workflow.ParentTask.LibrarySteps[StepName].InputType;
				Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.Visible), TelleRa.Workflow.PropertyType.Visible));
				Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.Action), TelleRa.Workflow.PropertyType.Action));

				#region Handle multi-value grids
				// Multi-value grid steps add only Grid Style.
				if (InputType == ResultType.MultiValueGrid)
				{
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.GridStyle), TelleRa.Workflow.PropertyType.GridStyle));
				}
				#endregion 
				#region Handle single-value grids
				else if (InputType == ResultType.GridSingleValue)
				{
					// Single-value grid steps add Caption and three colors, but not Runtime or the
					// line and image colors.
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.Caption), TelleRa.Workflow.PropertyType.Caption));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.BackColor), TelleRa.Workflow.PropertyType.BackColor));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.ForeColor), TelleRa.Workflow.PropertyType.ForeColor));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.BackColorPressed), TelleRa.Workflow.PropertyType.BackColorPressed));
				}
				#endregion
				else
				{
					// All other input types get Runtime, Caption, the three colors and Line Color.
					// Bar graphs leave out the two image colors.
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.Runtime), TelleRa.Workflow.PropertyType.Runtime));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.Caption), TelleRa.Workflow.PropertyType.Caption));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.BackColor), TelleRa.Workflow.PropertyType.BackColor));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.ForeColor), TelleRa.Workflow.PropertyType.ForeColor));
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.BackColorPressed), TelleRa.Workflow.PropertyType.BackColorPressed));
					if (InputType != ResultType.BarGraph)
					{
						Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.ImageBackColor), TelleRa.Workflow.PropertyType.ImageBackColor));
						Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.ImageForeColor), TelleRa.Workflow.PropertyType.ImageForeColor));
					}
					Results.Add(new ListEntry<TelleRa.Workflow.PropertyType>(EnumDescription<TelleRa.Workflow.PropertyType>.GetDisplayName(TelleRa.Workflow.PropertyType.LineColor), TelleRa.Workflow.PropertyType.LineColor));
				}
			}
			return Results;
		}

		/// <summary>
		/// Hides the color drop-down, then stores the chooser's CurrentColor in the cell recorded
		/// in Tag. Any failure while reading the chooser is ignored. Tag and Items are cleared
		/// afterwards in every case, so a later call cannot write into an earlier cell.
		/// </summary>
		public void CloseDropDown()
		{
			colorFormatDropDownEdit.Hide();
			try
			{
				MFColorChooser chooser = (MFColorChooser)((ToolStripControlHost)colorFormatDropDownEdit.Items[0]).Control;
				if (colorFormatDropDownEdit.Tag is Point)
				{
					Point p = (Point)colorFormatDropDownEdit.Tag;
					gridChanges.ChangeCellValue(p.Y, p.X, chooser.CurrentColor);
				}
			}
			catch { }
			colorFormatDropDownEdit.Tag = null;
			colorFormatDropDownEdit.Items.Clear();
		}

		/// <summary>
		/// Does nothing; this form never hosts controls through this member.
		/// </summary>
		public void DropDownControl(Control control)
		{
			// nop - interface member
		}

		/// <summary>
		/// Shows nothing and always reports Abort.
		/// </summary>
		public DialogResult ShowDialog(Form dialog)
		{
			// nop - interface member
			return DialogResult.Abort;
		}

		/// <summary>
		/// Runs before the grid starts its own editor. Setting Cancel to true stops the inline
		/// editor because this handler opens its own pop-up or dialog instead. Row data is read at
		/// CurrentRow, while positions and writes use the Row argument.
		/// </summary>
		private void gridChanges_BeforeEditCell(int Row, ref int Column, ref bool Cancel)
		{
			// Nothing happens while no row is current.
			if (gridChanges.CurrentRow >= 0)
			{
				if (Column == 2 || Column == 3) // editing the second or third column, property or property value
				{
					if (Column == 2) // if the second column
					{
						// The step column is converted with ConvertStepName and the property combo
						// is refilled, so it lists only what that step supports.
						string StepName = Utility.ConvertStepName((string)gridChanges.GetRowDataAt(gridChanges.CurrentRow)[1]);
						propertyEditor.ChangeValues(GetValidPropertiesForStep(StepName));
					}
					else if (Column == 3) // if the third column
					{
						object[] GridRow = gridChanges.GetRowDataAt(gridChanges.CurrentRow);
						// Screen coordinates of the cell; each pop-up opens at its bottom-right
						// corner.
						Rectangle cellRect = gridChanges.GetCellRectOnScreen(Row, Column);
						if (GridRow[2] is MFPropertyType)
						{
							MFPropertyType PropType = (MFPropertyType)GridRow[2];
							switch (PropType)
							{
								// Caption keeps the inline text editor registered for column 3 in
								// the constructor.
								case MFPropertyType.Caption:
									Cancel = false;
									break;
								case MFPropertyType.Action:
								case MFPropertyType.Runtime:
								case MFPropertyType.Visible:
									Cancel = true;
									boolDropDown.Tag = new Point(Column, Row);
									// AutoSize is switched off once, on first use, so the widths
									// set below stick.
									if (boolDropDown.AutoSize)
									{
										boolDropDown.AutoSize = false;
										foreach (ToolStripItem x in boolDropDown.Items)
										{
											x.AutoSize = false;
										}
									}
									// The menu matches the cell width with a 50-pixel minimum; a
									// 40-pixel cell gives a 50-wide menu with 49-wide items.
									boolDropDown.Width = cellRect.Width < 50 ? 50 : cellRect.Width;
									foreach (ToolStripItem x in boolDropDown.Items)
									{
										x.Width = boolDropDown.Width - 1;
									}
									boolDropDown.Show(gridChanges, (new Point(cellRect.Right, cellRect.Bottom)), ToolStripDropDownDirection.BelowLeft);
									break;
								case MFPropertyType.BackColor:
								case MFPropertyType.BackColorPressed:
								case MFPropertyType.ForeColor:
								case MFPropertyType.ImageBackColor:
								case MFPropertyType.ImageForeColor:
								case MFPropertyType.LineColor:
									Cancel = true;
									object current = GridRow[3];
									// A cell without a color opens the chooser at black.
									if (!(current is Color))
										current = Color.Black;
									ShowColorChooserDropDown(gridChanges, (new Point(cellRect.Right, cellRect.Bottom)), (Color)current, new Point(Column, Row));
									break;
								// Every `break` inside this case exits the switch, so each failure
								// ends the edit after its message.
								case MFPropertyType.GridStyle:
									Cancel = true;
									GridDefinition gridDef = null;
									GridStyle gsCurrent = null;
									LibraryStep AssociatedStep = null;
									try
									{
										try
										{
											// A failed lookup, such as a row with no step chosen
											// yet, is reported as a prompt to pick the step.
											AssociatedStep = workflow.ParentTask.LibrarySteps[Utility.ConvertStepName(GridRow[1].ToString())];
										}
										catch
										{
											Err.ShowError(this, "Please choose the multi-value grid step for which to change the Grid Style property.", MessageBoxIcon.Information, "TelleRa", null, null, "&Don't tell me this again");
											break;
										}
										// A style can only be built from the step's grid
										// definition. Without one, the message depends on whether
										// the step is a multi-value grid.
										if (AssociatedStep.Attributes.GridDefinition != null)
										{
											gridDef = AssociatedStep.Attributes.GridDefinition;
										}
										else
										{
											if (AssociatedStep.InputType == ResultType.MultiValueGrid)
											{
												Err.ShowError(this, "The step \"" + AssociatedStep.stepName + "\" has no grid definition defined.  A grid style cannot be created until the grid has been defined.");
											}
											else
											{
												Err.ShowError(this, "The step \"" + AssociatedStep.StepName + "\" is not a multi-value grid step.", MessageBoxIcon.Information, "TelleRa", null, null, "&Don't tell me this again");
											}
											break;
										}
										// An existing style is edited; otherwise a new one is
										// built from the grid definition.
										if (GridRow[3] is GridStyle)
										{
											gsCurrent = (GridStyle)GridRow[3];
										}
										else
										{
											gsCurrent = new GridStyle(gridDef);
										}
										frmGridStyle frmGS = new frmGridStyle(gsCurrent, gridDef, null, default(ScreenLayoutType));
										try
										{
											// On OK, the same gsCurrent instance handed to the
											// dialog is stored in the cell; no other result is
											// read from the dialog.
											if (frmGS.ShowDialog(this) == DialogResult.OK)
											{
												gridChanges.ChangeCellValue(Row, Column, gsCurrent);
											}
										}
										finally
										{
											// The dialog is disposed even if showing it throws.
											if (frmGS != null) ((IDisposable)frmGS).Dispose();
										}
									}
									catch (Exception ex)
									{
										// Any other failure is shown in a plain message box and
										// the cell stays unchanged.
										MessageBox.Show("Error editing grid style: " + ex.Message, "TelleRa");
									}
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Seeds the property column, and the value when it is not null, from the row at
		/// CurrentRow: its property type and value at GetRowDataAt(CurrentRow) are written at
		/// CurrentRow + 1 in ChangeCellValue's numbering. When that row has no step and the row
		/// before it holds a step string, that step is copied into the step column.
		/// </summary>
		private void gridChanges_NewRowAdded(object sender, EventArgs e)
		{
			TelleRa.Workflow.PropertyType InitialColumn = TelleRa.Workflow.PropertyType.Visible;
			object InitialValue = null;
			bool useDefaultValues = false;
			try
			{
				object[] GridRow = gridChanges.GetRowDataAt(gridChanges.CurrentRow);
				if (GridRow[2] is TelleRa.Workflow.PropertyType)
				{
					InitialColumn = (TelleRa.Workflow.PropertyType)GridRow[2];
					InitialValue = GridRow[3];
					useDefaultValues = false;
					// We know it's at least one greater
					string MungedStepName = null;
					if ((gridChanges.CurrentRow >= 1) && (gridChanges.GetRowDataAt(gridChanges.CurrentRow - 1)[1] is string) && (GridRow[1] == null))
					{
						MungedStepName = gridChanges.GetRowDataAt(gridChanges.CurrentRow - 1)[1].ToString();
						gridChanges.ChangeCellValue(gridChanges.CurrentRow + 1, 1, MungedStepName);
					}
				}
				else
				{
					useDefaultValues = true;
				}
			}
			catch
			{ }
			if (useDefaultValues)
			{
				// Falls back to the first item of the property combo, which is Visible whenever
				// the list was last filled for a known step.
				InitialColumn = ((GridComboColumnEditor<TelleRa.Workflow.PropertyType>)gridChanges.GetEditor(2)).GetItemAt(0).Value;
			}
			gridChanges.ChangeCellValue(gridChanges.CurrentRow + 1, 2, InitialColumn);
			if (InitialValue != null)
				gridChanges.ChangeCellValue(gridChanges.CurrentRow + 1, 3, InitialValue);
		}

        #region Designer generated code

        /// <summary>
        /// Releases the components container along with the form's other resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private TelleRa.Help.MFHelpButton mfHelpButton1;
        private System.Windows.Forms.Label label1;
        private TelleRa.DotNet.Controls.GeneralDesktopList gridChanges;

        /// <summary>
        /// Lays out the grid and buttons and wires the three grid events. AllowAddNewRow adds the
        /// trailing prompt row that RealizeChanges and DrawGridCell skip; TotalRows = 1 starts the
        /// grid with only that row. With the ControlBox off, the dialog closes through OK, Cancel
        /// or Escape, which CancelButton maps to btnCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.mfHelpButton1 = new TelleRa.Help.MFHelpButton();
            this.label1 = new System.Windows.Forms.Label();
            this.gridChanges = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gridChanges, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(621, 398);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.mfHelpButton1, 0, 2);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(543, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(78, 84);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(3, 28);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.Location = new System.Drawing.Point(3, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // mfHelpButton1
            // 
            this.mfHelpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mfHelpButton1.AutoSize = true;
            this.mfHelpButton1.BackColor = System.Drawing.SystemColors.Control;
            this.mfHelpButton1.HelpID = "WF_CHANGESTEPATTR";
            this.mfHelpButton1.Location = new System.Drawing.Point(3, 56);
            this.mfHelpButton1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.mfHelpButton1.Name = "mfHelpButton1";
            this.mfHelpButton1.Size = new System.Drawing.Size(75, 25);
            this.mfHelpButton1.TabIndex = 2;
            this.mfHelpButton1.Text = "&Help";
            this.mfHelpButton1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.label1.Size = new System.Drawing.Size(239, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Change properties based on these settings...";
            // 
            // gridChanges
            // 
            this.gridChanges.AddNewRowPrompt = "(Click here to add a new property change)";
            this.gridChanges.AllowAddNewRow = true;
            this.gridChanges.AllowDeleteWithKeyboard = true;
            this.gridChanges.AllowMultiSelect = false;
            this.gridChanges.AllowRowDrag = true;
            this.gridChanges.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridChanges.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDAWAAAAAQABACYAAAAEARtTdGVwIG9yIFByb3BlcnR5IENvbnRyb2xsZXLIAAAAAQABABMAAAAEAQhQcm9wZXJ0ea8AAAABAAEAEAAAAAQBBVZhbHVlfQAAAAEAAQA=");
            this.gridChanges.ExtendedColumn = 1;
            this.gridChanges.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridChanges.HighlightSelectedRows = false;
            this.gridChanges.Location = new System.Drawing.Point(0, 19);
            this.gridChanges.Margin = new System.Windows.Forms.Padding(0);
            this.gridChanges.Name = "gridChanges";
            this.gridChanges.Size = new System.Drawing.Size(540, 379);
            this.gridChanges.TabIndex = 1;
            this.gridChanges.Text = "generalDesktopList1";
            this.gridChanges.TotalRows = 1;
            this.gridChanges.NewRowAdded += new System.EventHandler(this.gridChanges_NewRowAdded);
            this.gridChanges.BeforeEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.BeforeEditCellHandler(this.gridChanges_BeforeEditCell);
            this.gridChanges.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridChanges_DrawGridCell);
            // 
            // frmChangePropertiesConfigure
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(635, 412);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(651, 339);
            this.Name = "frmChangePropertiesConfigure";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Change Properties";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
