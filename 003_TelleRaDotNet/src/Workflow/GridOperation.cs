/*
 * Describes two authoring-side pieces that work with multi-value grid steps.
 * GPSTrackingMarkerSettings names the grid step and columns that supply map marker data, checks
 * them against a task's steps, and writes and reads them through MFSerializer.
 * functionGridOperation is the designer-side entry for the "*GRD" workflow function and never
 * executes at runtime. Each of its methods decodes the same GridOperationConfig from
 * Workflow.Parameters. AutoCorrect is the only method here that writes the edited config back with
 * SaveToBytes, so rename, upgrade and grid-change fixes survive.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Management;
using System.Reflection;
using TelleRa.WorkflowBuiltIns.BuiltInFunction_Uniques;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.WorkflowBuiltIns;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.AppRuntime;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Names the grid step and the grid columns that supply map markers, one marker per row. A null
    /// column field means "not configured"; only the key column is always required.
    /// </summary>
    public class GPSTrackingMarkerSettings : Serialization.MFISerialize
    {
        public string GridStep;
        public string KeyColumn;
        public string LatColumn;
        public string LongColumn;
        public string VisibleColumn;
        public string ColorColumn;
        public string StyleColumn;
        public string TextColumn;
        public string DescriptionColumn;
        public string ImageColumn;

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. The step must exist before it
        /// is indexed, it must be a grid before its GridDefinition is read, and optional columns
        /// must exist before their DataType is read. When ForDevices is true, latitude and
        /// longitude are not required, but if they are set they must still have a valid type.
        /// </summary>
        public void Validate(LibraryTask Task, bool ForDevices)
        {
            //1. Confirm existence and validity of settings.
            if ( Task.LibrarySteps.HasStepName(GridStep)==false)
            {
                throw new Exception("The grid step configured to host the marker settings is no longer on the app.  Step name \"" + GridStep + "\".");
            }
            //2. Confirm expected type of step
            LibraryStep Step = Task.LibrarySteps[GridStep];
            // Only a MultiValueGrid step has a GridDefinition that holds the columns checked
            // below.
            if (Step.InputType != ResultType.MultiValueGrid)
            {
                throw new Exception("The step \"" + GridStep + "\" is configured to host the marker settings but it is not a grid.");
            }
            GridDefinition Grid = Step.Attributes.GridDefinition;
            //3. Confirm minimum column information.
            if (KeyColumn == null || Grid.HasColumn(KeyColumn) == false)
            {
                throw new Exception("The required marker key column is missing or not set.");
            }
            if (!ForDevices && (LatColumn == null || Grid.HasColumn(LatColumn) == false))
            {
                throw new Exception("The required latitude column is missing or not set.");
            }
            if (!ForDevices && (LongColumn == null || Grid.HasColumn(LongColumn) == false))
            {
                throw new Exception("The required longitude column is missing or not set.");
            }
            //4. Confirm all columns that needn't be set are blank or set correctly.
            if (VisibleColumn != null && Grid.HasColumn(VisibleColumn) == false 
                || ColorColumn != null && Grid.HasColumn(ColorColumn) == false
                || StyleColumn != null && Grid.HasColumn(StyleColumn) == false)
            {
                throw new Exception("The visible, color, and/or style columns are not set to a valid grid column.");
            }
            if (TextColumn != null && Grid.HasColumn(TextColumn) == false
                || DescriptionColumn != null && Grid.HasColumn(DescriptionColumn) == false)
            {
                throw new Exception("The display name and/or description columns are not set to a valid grid column.");
            }
            if (ImageColumn != null && Grid.HasColumn(ImageColumn) == false)
            {
                throw new Exception("The image column is not set to a valid grid column.");
            }
            //5. Confirm data types of columns
            if (ImageColumn != null && Grid[ImageColumn].DataType != ResultType.Photo && Grid[ImageColumn].DataType != ResultType.Drawing && Grid[ImageColumn].DataType != ResultType.File)
            {
                throw new Exception("The image is not set to a valid photo, drawing, or file attachment column in the grid.");
            }
            // Text columns are accepted alongside Double, so coordinates may be stored as strings
            // in the grid.
            if (LatColumn != null && Grid[LatColumn].DataType != ResultType.Double && Grid[LatColumn].DataType != ResultType.String)
            {
                throw new Exception("The latitude is not set to a decimal or text column in the grid.");
            }
            if (LongColumn != null && Grid[LongColumn].DataType != ResultType.Double && Grid[LongColumn].DataType != ResultType.String)
            {
                throw new Exception("The longitude is not set to a decimal or text column in the grid.");
            }
        }

        public GPSTrackingMarkerSettings()
            : base()
        {
        }
        /// <summary>
        /// The field order here must match the deserializing constructor exactly, because values
        /// are read back by position.
        /// </summary>
        public void Serialize(Serialization.MFSerializer Serializer)
        {
            // This leading byte marks the format. The constructor reads it and discards it.
            Serializer.PushByte(1);
            Serializer.PushString(GridStep);
            Serializer.PushString(KeyColumn);
            Serializer.PushString(LatColumn);
            Serializer.PushString(LongColumn);
            Serializer.PushString(VisibleColumn);
            Serializer.PushString(ColorColumn);
            Serializer.PushString(StyleColumn);
            Serializer.PushString(TextColumn);
            Serializer.PushString(DescriptionColumn);
            Serializer.PushString(ImageColumn);
        }
        /// <summary>
        /// Reads the fields in the same order Serialize wrote them, after skipping the leading
        /// format byte.
        /// </summary>
        public GPSTrackingMarkerSettings(Serialization.MFSerializer Serializer)
            : base()
        {
            Serializer.GetByte();
            GridStep = Serializer.GetString();
            KeyColumn = Serializer.GetString();
            LatColumn = Serializer.GetString();
            LongColumn = Serializer.GetString();
            VisibleColumn = Serializer.GetString();
            ColorColumn = Serializer.GetString();
            StyleColumn = Serializer.GetString();
            TextColumn = Serializer.GetString();
            DescriptionColumn = Serializer.GetString();
            ImageColumn = Serializer.GetString();
        }
    }
}
namespace TelleRa.DotNet.Workflow
{
    #region Grid Operation Function
    /// <summary>
    /// Designer-side description of the grid operation function. It supplies summary text,
    /// validation, the configuration dialog, reference tracking and fixes after edits elsewhere in
    /// the task.
    /// </summary>
    public class functionGridOperation : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        /// <summary>
        /// Not supported here: this class only serves authoring, so calling Execute always throws.
        /// </summary>
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Caches the icon bitmap after the first successful load.
        /// </summary>
        private Bitmap icon = null;
        public string DisplayName
        {
            get { return "Grid Operation"; }
        }
        /// <summary>
        /// Builds a one-line description from the decoded config, chosen by Config.Operation. Any
        /// operation not matched below falls back to the generic text at the end.
        /// </summary>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            GridOperationConfig Config = GridOperationConfig.GetConfig(Workflow.Parameters);
            //
            if (Config.Operation == GridOperationTypes.GridOperation.AddRow)
            {
                if (Config.Insert)
                {
                    return "Insert a new row to the grid in step " + Utility.MakeStepName(Config.GridStep) + " above the current row";
                }
                else
                {
                    return "Add a new row to the grid in step " + Utility.MakeStepName(Config.GridStep);
                }
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.RemoveRow)
            {
                if (Config.RemoveAllRows)
                {
                    return "Remove all rows from the grid in step " + Utility.MakeStepName(Config.GridStep);
                }
                // An empty TargetRow means the operation acts on the grid's current row.
                if (Config.TargetRow.Length == 0)
                {
                    return "Remove the current row from the grid in step " + Utility.MakeStepName(Config.GridStep);
                }
                else if (!Utility.IsStep(Config.TargetRow))
                {
                    return "Remove row " + Config.TargetRow + " from the grid in step " + Utility.MakeStepName(Config.GridStep);
                }
                else
                {
                    return "Remove row " + Config.TargetRow + " from the grid in step " + Utility.MakeStepName(Config.GridStep);
                }
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.ChangeCurrentRow)
            {
                return "Change the current row of the grid in step " + Utility.MakeStepName(Config.GridStep) + " to " + Config.TargetRow;
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.ReadValues)
            {
                // Out starts as the target step's display name and becomes the tail of the
                // sentence built below.
                string Out = Utility.MakeStepName(Config.GridValueTargetStep);
                //
                if (Config.GridValue == GridOperationTypes.GridValue.CurrentRowNumber)
                {
                    Out = "Put the current row number of the grid in " + Utility.MakeStepName(Config.GridStep) + " into step " + Out;
                }
                else if (Config.GridValue == GridOperationTypes.GridValue.CurrentCountOfRows)
                {
                    Out = "Put the current count of rows of the grid in " + Utility.MakeStepName(Config.GridStep) + " into step " + Out;
                }
                else
                {
                    // The [[ACTION]] placeholder is replaced with the aggregate's wording. For
                    // example, Sum over column "Qty" gives "Put the sum of column "Qty" of grid
                    // ... into step ...".
                    Out = "Put the [[ACTION]] of column \"" + Config.GridValueTargetColumn + "\" of grid " + Utility.MakeStepName(Config.GridStep) + " into step " + Out;
                    if (Config.GridValue == GridOperationTypes.GridValue.Sum)
                    {
                        Out = Out.Replace("[[ACTION]]", "sum");
                    }
                    else if (Config.GridValue == GridOperationTypes.GridValue.Average)
                    {
                        Out = Out.Replace("[[ACTION]]", "average");
                    }
                    else if (Config.GridValue == GridOperationTypes.GridValue.Minimum)
                    {
                        Out = Out.Replace("[[ACTION]]", "minimum value");
                    }
                    else if (Config.GridValue == GridOperationTypes.GridValue.Maximum)
                    {
                        Out = Out.Replace("[[ACTION]]", "maximum value");
                    }
                }
                return Out;
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.CopyRowValuesToSteps)
            {
                return "Copy the values of the current row in grid " + Utility.MakeStepName(Config.GridStep) + " into step(s)";
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.CopyStepValuesToRow)
            {
                return "Copy step values into the current row in grid " + Utility.MakeStepName(Config.GridStep);
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.Sort)
            {
                return "Sort column \"" + Config.SortColumn + "\" in grid " + Utility.MakeStepName(Config.GridStep);
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.FindValue)
            {
                // A FindValueStep that is not a step reference is a literal search value, so it is
                // shown in quotes.
                return "Search for " + (Utility.IsStep(Config.FindValueStep) ? Config.FindValueStep : "\"" + Config.FindValueStep + "\"") + " in column \"" + Config.GridValueTargetColumn + "\" of grid " + Utility.MakeStepName(Config.GridStep) + " and put row number into " + Utility.MakeStepName(Config.GridValueTargetStep);
            }
            return "Grid Operation";
        }
        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.CollectTime; }
        }
        public string UniqueID
        {
            get { return "*GRD"; }
        }
        /// <summary>
        /// Loads the bitmap from the embedded resource on first use. A load failure is swallowed,
        /// so the getter returns null, and the load is tried again on the next call because icon is
        /// still null.
        /// </summary>
        public Bitmap Icon
        {
            get
            {
                try
                {
                    //
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GridOperation.png"));
                    }
                }
                catch
                {
                }
                return icon;
            }
        }
        public string Category
        {
            get { return "Multi-Value Grid"; }
        }
        public string Description
        {
            get { return "Performs operations against a multi-value grid."; }
        }
        public string Author
        {
            get { return "TelleRa"; }
        }
        /// <summary>
        /// With Validating set, this checks the saved config and throws on the first problem or
        /// returns true, without showing any UI. Otherwise it opens the configuration dialog and
        /// returns true only when the user confirms with OK.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            GridOperationConfig Config = GridOperationConfig.GetConfig(Workflow.Parameters);
            //
            if (Validating)
            {
                //
                if (Config.GridStep == null || Config.GridStep.Length == 0)
                {
                    throw new Exception("The grid step referred to is missing.");
                }
                AuthoringUtility.ConfirmStepReference(Config.GridStep, Workflow.ParentTask, false);
                GridDefinition Grid = Workflow.ParentTask.LibrarySteps[Config.GridStep].Attributes.GridDefinition;
                //
                switch (Config.Operation)
                {
                    case GridOperationTypes.GridOperation.CopyRowValuesToSteps:
                        // The mapping count is taken from ColumnNames, while each entry of
                        // CopyValues is checked with the single-reference form of
                        // ConfirmStepReference, the same form used for GridStep.
                        if (Config.ColumnNames.Count == 0)
                        {
                            throw new Exception("There are no steps to copy the current row values into.");
                        }
                        foreach (object Value in Config.CopyValues)
                        {
                            AuthoringUtility.ConfirmStepReference(Value == null ? null : Value.ToString(), Workflow.ParentTask, false);
                        }
                        break;
                    case GridOperationTypes.GridOperation.CopyStepValuesToRow:
                        if (Config.ColumnNames.Count == 0)
                        {
                            throw new Exception("There are no steps to set the current row values to.");
                        }
                        // These values are checked with ConfirmStepReferences, the same
                        // multi-reference form used for TargetRow and FindValueStep.
                        foreach (object Value in Config.CopyValues)
                        {
                            AuthoringUtility.ConfirmStepReferences(Value == null ? null : Value.ToString(), Workflow.ParentTask, true);
                        }
                        break;
                    case GridOperationTypes.GridOperation.RemoveRow:
                    case GridOperationTypes.GridOperation.ChangeCurrentRow:
                        AuthoringUtility.ConfirmStepReferences(Config.TargetRow, Workflow.ParentTask, true);
                        break;
                    case GridOperationTypes.GridOperation.ReadValues:
                        AuthoringUtility.ConfirmStepReference(Config.GridValueTargetStep, Workflow.ParentTask, false);
                        // An empty or null column is allowed here. Only a named column that is
                        // missing from the grid fails.
                        if (Config.GridValueTargetColumn != null && Config.GridValueTargetColumn.Length > 0 && Grid.HasColumn(Config.GridValueTargetColumn) == false)
                        {
                            throw new Exception("The grid column to retrieve a value from isn't a column on the grid.  Grid column name \"" + Config.GridValueTargetColumn + "\".");
                        }
                        break;
                    case GridOperationTypes.GridOperation.FindValue:
                        AuthoringUtility.ConfirmStepReferences(Config.FindValueStep, Workflow.ParentTask, true);
                        AuthoringUtility.ConfirmStepReference(Config.GridValueTargetStep, Workflow.ParentTask, false);
                        if (Config.GridValueTargetColumn.Length > 0 && Grid.HasColumn(Config.GridValueTargetColumn) == false)
                        {
                            throw new Exception("The grid column to search isn't a column on the grid.  Grid column name \"" + Config.GridValueTargetColumn + "\".");
                        }
                        break;
                    case GridOperationTypes.GridOperation.Sort:
                        if (Grid.HasColumn(Config.SortColumn) == false)
                        {
                            throw new Exception("The column to sort by isn't a valid column on the grid.  Grid column name \"" + Config.SortColumn + "\".");
                        }
                        break;
                }
                return true;
            }
            // The using block disposes the modal form whatever the dialog result.
            using (frmGridOperation Frm = new frmGridOperation(Workflow))
            {
                if (Frm.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rewrites the stored config after a change elsewhere in the task, then saves it back to
        /// Workflow.Parameters. A grid change to a step other than GridStep returns early without
        /// saving. Every other path, including change types not handled below, ends by re-saving
        /// the config.
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            GridOperationConfig Config = GridOperationConfig.GetConfig(Workflow.Parameters);
            //
            if (Change == ChangeType.UpgradeParameters)
            {
                // Upgrading rebuilds the copy values from the current grid's column names. Any
                // failure is rethrown with the original message kept.
                try
                {
                    //1. Load the column names.
                    GridDefinition Grid = Workflow.ParentTask.LibrarySteps[Config.GridStep].Attributes.GridDefinition;
                    Config.UpdateCopyValues(Grid);
                    Workflow.Parameters = Config.SaveToBytes();
                }
                catch (Exception ex)
                {
                    throw new Exception("Unexpected error while upgrading older grid operation configuration: " + ex.Message);
                }
            }
            else if (Change == ChangeType.StepRenamed)//Rename step references
            {
                // GridStep holds a bare step name, so it is compared and replaced whole. TargetRow
                // and FindValueStep are rewritten through UpdateStepReferences instead.
                if (Config.GridStep == Source.ToString())
                {
                    Config.GridStep = Target.ToString();
                }
                if (Config.TargetRow.Length > 0)
                {
                    Config.TargetRow = AuthoringUtility.UpdateStepReferences(Config.TargetRow, Source.ToString(), Target.ToString());
                }
                if (Config.GridValueTargetStep == Source.ToString())
                {
                    Config.GridValueTargetStep = Target.ToString();
                }
                if (Config.Operation == GridOperationTypes.GridOperation.CopyRowValuesToSteps || Config.Operation == GridOperationTypes.GridOperation.CopyStepValuesToRow)
                {
                    List<object> CopyValues = Config.CopyValues;
                    for (int I = 0; I < CopyValues.Count; I++)
                    {
                        // Only string copy values can hold step references. Other values are left
                        // as they are.
                        if (CopyValues[I] != null && CopyValues[I] is string)
                        {
                            CopyValues[I] = AuthoringUtility.UpdateStepReferences((string)CopyValues[I], Source.ToString(), Target.ToString());
                        }
                    }
                    // Writes the edited copy values back, paired with the unchanged column names.
                    Config.SetColumnMappings(Config.ColumnNames, CopyValues);
                }
                if (Config.FindValueStep.Length > 0)
                {
                    Config.FindValueStep = AuthoringUtility.UpdateStepReferences(Config.FindValueStep, Source.ToString(), Target.ToString());
                }
            }
            else if (Change == ChangeType.GridDefinitionChanged)
            {
                //1. Get changed grid
                GridDefinition OldGrid = (GridDefinition)Source;
                LibraryStep NewGridStep = (LibraryStep)Target;
                //2. Confirm the grid step changed is the one referenced
                if (NewGridStep.StepName != Config.GridStep)
                {
                    // The change is to a different grid, so the config is left untouched.
                    return;//not our change
                }
                GridDefinition NewGrid = NewGridStep.Attributes.GridDefinition;
                //3. Check against all the items referenced.
                if (Config.Operation == GridOperationTypes.GridOperation.CopyRowValuesToSteps || Config.Operation == GridOperationTypes.GridOperation.CopyStepValuesToRow)
                {
                    //First, get the values and columns as lists.
                    List<string> ColumnNames = Config.ColumnNames;
                    List<object> CopyValues = Config.CopyValues;
                    //
                    for (int I = ColumnNames.Count - 1; I >= 0; I--)
                    {
                        if ((OldGrid.HasColumn(ColumnNames[I]) && NewGrid.HasColumn(ColumnNames[I]) == false))
                        {
                            //The column doesn't exist anymore.
                            int OldColumnIndex = OldGrid.GetColumnIndex(ColumnNames[I]) - 1;
                            // Example: old columns A, B, C, and column C no longer exists, so
                            // OldColumnIndex is 2. If the new grid has 3 columns, C maps to
                            // whatever column now sits at position 2. If it has 2 columns, 2 > 1,
                            // so the mapping and its copy value are both dropped.
                            if (OldColumnIndex > NewGrid.Count - 1)
                            {
                                //The new grid is smaller than the old grid - throw away this step's copy value as it no longer exists.
                                ColumnNames.RemoveAt(I);
                                CopyValues.RemoveAt(I);
                            }
                            else
                            {
                                //The new grid is larger or the same size, but the column name doesn't exist anymore.  Change the column to the matching column number as in the old config.
                                ColumnNames[I] = NewGrid[OldColumnIndex].ColumnName;
                            }
                        }
                    }
                    //Now that we have proper lists again, reset the column names and copy values.
                    Config.SetColumnMappings(ColumnNames, CopyValues);
                }
                else if (Config.Operation == GridOperationTypes.GridOperation.ReadValues || Config.Operation == GridOperationTypes.GridOperation.FindValue)
                {
                    // This remaps only when the old one-based index still fits in the new grid.
                    // For example, an old index of 3 with a new count of 3 maps to NewGrid[2].
                    if (!string.IsNullOrEmpty(Config.GridValueTargetColumn) && NewGrid.HasColumn(Config.GridValueTargetColumn) == false && OldGrid.GetColumnIndex(Config.GridValueTargetColumn) <= NewGrid.Count)
                    {
                        Config.GridValueTargetColumn = NewGrid[OldGrid.GetColumnIndex(Config.GridValueTargetColumn) - 1].ColumnName;
                    }
                }
                else if (Config.Operation == GridOperationTypes.GridOperation.Sort)
                {
                    // The sort column follows its old position when that position still exists.
                    // Otherwise SortColumn keeps its old name.
                    if (NewGrid.HasColumn(Config.SortColumn) == false)
                    {
                        int OldSortIndex = OldGrid.GetColumnIndex(Config.SortColumn) - 1;
                        if (OldSortIndex < NewGrid.Count)
                        {
                            Config.SortColumn = NewGrid[OldSortIndex].ColumnName;
                        }
                    }
                }
            }
            Workflow.Parameters = Config.SaveToBytes();
        }
        /// <summary>
        /// GridStep is always reported. Other steps are reported only for operations that use them
        /// and only when the value is a step reference. Copy values pass through ConvertStepName
        /// before being added, while TargetRow and FindValueStep are added as stored.
        /// </summary>
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            GridOperationConfig Config = GridOperationConfig.GetConfig(Workflow.Parameters);
            //
            References.AddStep(Config.GridStep);
            //
            if (Config.Operation == GridOperationTypes.GridOperation.RemoveRow || Config.Operation == GridOperationTypes.GridOperation.ChangeCurrentRow)
            {
                if (Utility.IsStep(Config.TargetRow))
                {
                    References.AddStep(Config.TargetRow);
                }
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.CopyRowValuesToSteps || Config.Operation == GridOperationTypes.GridOperation.CopyStepValuesToRow)
            {
                List<string> StepNames = new List<string>();
                List<object> CopyValues = Config.CopyValues;
                //
                foreach (object Value in CopyValues)
                {
                    if (Value is string && Utility.IsStep(Value.ToString()))
                    {
                        StepNames.Add(Utility.ConvertStepName(Value.ToString()));
                    }
                }
                References.AddSteps(StepNames.ToArray());
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.ReadValues)
            {
                References.AddStep(Config.GridValueTargetStep);
            }
            else if (Config.Operation == GridOperationTypes.GridOperation.FindValue)
            {
                if (Utility.IsStep(Config.FindValueStep))
                {
                    References.AddStep(Config.FindValueStep);
                }
                References.AddStep(Config.GridValueTargetStep);
            }
        }
        /// <summary>
        /// Builds a fresh configuration form for the workflow line and hands it to
        /// CaptureWorkflowConfigImage to render the snapshot.
        /// </summary>
        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmGridOperation(Workflow));
        }
    }
    #endregion
}
