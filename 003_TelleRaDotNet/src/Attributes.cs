/*
 * Holds the per-step and per-task settings of a task and keeps them consistent as steps change.
 * StepAttributes is a thin layer over a StepAttributesBase that stores a step's default, minimum
 * and maximum values, format, list and grid definitions, colours, group name and web flag. It is
 * built either for a step with no parent from a database record, or for a library step from
 * serialized bytes. Rename, delete and grid-change notifications rewrite step references, and
 * validation checks ranges and list references. TaskAttributes keeps the names of special steps, a
 * timer, an icon, authoring data, a version and a license key, and serializes them behind a
 * leading version byte so older streams still load.
 */
using System;
using System.Text;
using TelleRa.AppRuntime;
using TelleRa.Database;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using System.Windows.Forms;
using System.Design;
using System.Drawing;
using System.ComponentModel;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Every property and method reads or writes baseAttributes. Whether parent is set decides
    /// which operations are allowed: without a parent, validation throws and the DefaultValue,
    /// MinimumValue, MaximumValue, Format and AllowSetFromWeb setters silently ignore writes.
    /// </summary>
    public class StepAttributes : IDisposable
    {
        /// <summary>
        /// The owning library step. It is null only when the instance is built by the MFRecord
        /// constructor. Validation uses it to reach the task's steps, database connection and step
        /// groups.
        /// </summary>
        private LibraryStep parent;
        /// <summary>
        /// Holds all stored values, so SaveToBytes and the properties only pass through to it.
        /// Dispose sets it to null, and any member used after that throws a NullReferenceException.
        /// </summary>
        private StepAttributesBase baseAttributes;

        /// <summary>
        /// Builds attributes with no parent from a record's defaultvalue, minvalue, maxvalue and
        /// format columns, converted to StepInputType by SetPreviousValues. A null record leaves
        /// whatever a new StepAttributesBase starts with.
        /// </summary>
        internal StepAttributes(ResultType StepInputType, MFRecord StepRecord)
        {
            parent = null;
            baseAttributes = new StepAttributesBase();

            if(StepRecord != null)
            {
                SetPreviousValues(StepRecord.GetString("defaultvalue"), StepRecord.GetString("minvalue"), StepRecord.GetString("maxvalue"),
                    StepRecord.GetString("format"), StepInputType);
            }
        }

        /// <summary>
        /// Builds attributes for a library step. Null bytes give an empty StepAttributesBase;
        /// otherwise the bytes, as written by SaveToBytes, are read back with RecordInfo passed
        /// along.
        /// </summary>
        internal StepAttributes(LibraryStep Parent, byte[] AttributeBytes, MFRecord RecordInfo)
        {
            parent = Parent;

            if(AttributeBytes == null)
            {
                baseAttributes = new StepAttributesBase();
            }
            else
            {
                baseAttributes = StepAttributesBase.LoadFromBytes(AttributeBytes, RecordInfo);
            }
        }

        /// <summary>
        /// Produces the byte form that the LibraryStep constructor above accepts through
        /// StepAttributesBase.LoadFromBytes.
        /// </summary>
        internal byte[] SaveToBytes()
        {
            return baseAttributes.SaveToBytes();
        }

        /// <summary>
        /// Each of the three conversions sits in its own try with an empty catch. If one string
        /// fails to convert, that field keeps its earlier value and the remaining fields are still
        /// set. Format is always assigned, even when it is null.
        /// </summary>
        internal void SetPreviousValues(string DefaultValue, string MinimumValue, string MaximumValue,
            string Format, ResultType StepDataType)
        {
            // First, create value objects for the default, minimum, and maximum.
            try
            {
                // For DateTime steps, the "[NOW]" token is stored with ResultType.Unspecified, so
                // the token itself is kept rather than converted to a date.
                if((StepDataType == ResultType.DateTime) && (DefaultValue != null) && (DefaultValue.ToString() == "[NOW]"))
                {
                    baseAttributes.DefaultValue = new ResultValue(DefaultValue, ResultType.Unspecified);
                }
                else
                {
                    // A null or zero-length default clears the default to null. The minimum and
                    // maximum below get no such check and are passed to ResultValue as given, even
                    // when null or empty.
                    baseAttributes.DefaultValue = ((DefaultValue == null) || ((DefaultValue != null) && (DefaultValue.ToString().Length == 0))) ? null : new ResultValue(DefaultValue, StepDataType);
                }
            }
            catch {}
            try
            {
                baseAttributes.MinValue = new ResultValue(MinimumValue, StepDataType);
            }
            catch {}
            try
            {
                baseAttributes.MaxValue = new ResultValue(MaximumValue, StepDataType);
            }
            catch {}
            baseAttributes.Format = Format;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first exception. First the default must fall
        /// within the range, then VerifyList runs, then the default must be in a static combo list,
        /// and finally each static list entry must convert and fall within the range. Only when all
        /// of these pass does the last step silently clear a group name the task no longer defines.
        /// </summary>
        public void ValidateLibraryStepAttributes()
        {
            // This will clear out problems with every non-list type step.

            if(parent == null)
            {
                // Attributes with no parent cannot be validated, because the list checks need the
                // owning step and task.
                throw new Exception("Unable to validate library step attributes for a Scheduled Step.");
            }

            // First, check the default, minimum, and maximum values.
            try
            {
                // The range check runs only when there is a default and at least one bound. Any
                // exception from Utility.ValidateRange is rethrown below with the default value
                // and the original message appended.
                if(baseAttributes.DefaultValue != null)
                {
                    if((baseAttributes.MinValue != null) || (baseAttributes.MaxValue != null))
                    {
                        Utility.ValidateRange(baseAttributes.DefaultValue, baseAttributes.MinValue, baseAttributes.MaxValue);
                    }
                }
            }
            catch(Exception ex)
            {
                throw new Exception("The specified default value (" + baseAttributes.DefaultValue + ") does not fall within the minimum and maximum range defined for this step.\r\n\r\n" + ex.Message);
            }

            ListDefinition List = baseAttributes.ListDefinition;
            // Without a list definition, everything from here down to the group-name check is
            // skipped. VerifyList then throws MFException for any broken reference before the
            // value checks run.
            if(List != null)
            {
                // If there is a list, we'll verify the entire list.
                VerifyList(parent.parent.Parent);

                // We check every item in the list to make sure it's of the right type and fits in the min/max range.
                // For custom list types we just make sure they are references to steps that exist.
                if(baseAttributes.DefaultValue != null)
                {
                    // A default outside the list is rejected only for combo-list input on a Static
                    // list. The comparison uses the default's plain object from GetValueAsObject,
                    // looked up with FindIndexForValue.
                    if((parent.InputMechanism == ResultInputMechanism.ComboList) && (List.ListType == ListType.Static) && (!IsValidListValue(baseAttributes.DefaultValue.GetValueAsObject())))
                    {
                        throw new Exception("The specified default value (" + baseAttributes.DefaultValue + ") does not appear as a valid value in the step's defined list.");
                    }
                }

                // Only Static lists carry their own values to check. Dynamic, grid and
                // custom-query lists were covered by VerifyList above.
                if(List.ListType == ListType.Static)
                {
                    for(int i=0; i<List.Count; i++)
                    {
                        // Each stored database value is converted with the step's input type. A
                        // conversion that comes back IsNull is reported as a type mismatch, and
                        // the step type's display name goes into the message.
                        ResultValue Value = new ResultValue(List.GetDatabaseValue(i), parent.InputType);
                        if(Value.IsNull)
                        {
                            throw new Exception("All values in the list must match the input type of the step.  The defined list value \"" + List.GetDatabaseValue(i) + "\" is not a valid " + EnumDescription<ResultType>.GetDisplayName(parent.InputType) + ".");
                        }

                        try
                        {
                            // Each list entry gets the same range check as the default, and any
                            // failure names the offending entry.
                            if((baseAttributes.MinValue != null) || (baseAttributes.MaxValue != null))
                            {
                                Utility.ValidateRange(Value, baseAttributes.MinValue, baseAttributes.MaxValue);
                            }
                        }
                        catch(Exception ex)
                        {
                            throw new Exception("The defined list value \"" + List.GetDatabaseValue(i) + "\" does not fall within the specified minimum and maximum values for the step.\r\n\r\n" + ex.Message);
                        }
                    }
                }
            }

            // If the task's authoring attributes no longer have this group, the name is cleared
            // instead of raising an error, so validation repairs a stale group reference.
            if((baseAttributes.GroupName != null) && (parent != null) && (!parent.Parent.Parent.Attributes.AuthoringAttributes.HasStepGroup(baseAttributes.GroupName)))
            {
                baseAttributes.GroupName = null;
            }
        }

        //*******************************************************************************************************************
        //
        // Summary:
        //		This function verifies that the LibraryStep is set up properly.  It does the following:
        //			- If it is a dynamic list, it checks to make sure the referenced object still exists. 
        //			It tests all columns to make sure the columns still exist in the referenced object.
        //			- If it is a grid list, it checks that the grid step and its columns still exist.
        //			- If it is a custom query, it ensures that all steps exist.
        //		This function does not check to see if the SQL is valid.
        //
        //*******************************************************************************************************************
        public bool VerifyList(LibraryTask TargetTask)
        {
            // Every path that does not throw returns true, so callers learn of a failure through
            // the MFException and its MFErrors code. Static lists, and the no-list case, pass
            // without any checks.
            ListDefinition List = baseAttributes.ListDefinition;
            if(List == null)
            {
                return true;
            }

            // The connection is used only by the dynamic-list branch, to look up the table or
            // object the list reads from.
            DBConnection DBConnection = TargetTask.DBConnection;

            // Step 1 - Verify dynamic lists.
            if(List.ListType == ListType.Dynamic)
            {
                // The object must exist before GetObjectInfo is called. Its info is then used to
                // confirm the display column, the value column and each filter column.
                if(!DBConnection.HasObject(List.TableName))
                {
                            throw new MFException(MFErrors.InvalidObject, "The dynamic list refers to an object (" + List.TableName + ") that doesn't exist in the database.");
                }

                ObjectInfo Info = DBConnection.GetObjectInfo(List.TableName, true);
                if(!Info.HasColumn(List.DisplayNameColumn))
                {
                    throw new MFException(MFErrors.InvalidColumn, "The dynamic list refers to a column (" + List.DisplayNameColumn + ") that doesn't exist.");
                }
                if(!Info.HasColumn(List.DatabaseValueColumn))
                {
                    throw new MFException(MFErrors.InvalidColumn, "The dynamic list refers to a column (" + List.DatabaseValueColumn + ")that doesn't exist.");
                }

                // A filter value is checked only when Utility.IsStep recognises it as a step
                // reference. Its name after ConvertStepName must then be a step of TargetTask.
                // Literal filter values are not checked.
                if(List.FilterCount > 0)
                {
                    for(int i=0; i<List.FilterCount; i++)
                    {
                        if(!Info.HasColumn(List.GetFilterColumn(i)))
                        {
                            throw new MFException(MFErrors.InvalidColumn, "The dynamic list has a filter that refers to a column (" + List.GetFilterColumn(i) + ") that doesn't exist.");
                        }

                        string ValueString = List.GetFilterValue(i);
                        if(Utility.IsStep(ValueString))
                        {
                            if(!TargetTask.LibrarySteps.HasStepName(Utility.ConvertStepName(ValueString)))
                            {
                                throw new MFException(MFErrors.InvalidValue, "The dynamic list has a filter value that refers to a step (" + Utility.ConvertStepName(ValueString) + ") that doesn't exist.");
                            }
                        }
                    }
                }

                return true;
            }

            // Step 2 - Verify Grid lists.
            if(List.ListType == ListType.Grid)
            {
                // The referenced grid step must exist, be of the MultiValueGrid input type, and
                // have the display, value and filter columns in its GridDefinition.
                if(!TargetTask.LibrarySteps.HasStepName(List.GridStepName))
                {
                    throw new MFException(MFErrors.InvalidObject, "The grid list refers to a grid step (" + List.GridStepName + ") that no longer exists.");
                }

                if(TargetTask.LibrarySteps[List.GridStepName].InputType != ResultType.MultiValueGrid)
                {
                    throw new MFException(MFErrors.InvalidObject, "The step referred to by the grid list is not of the multi-value grid input type.");
                }
                // The column checks below read the grid definition of the referenced step, not
                // this step's own definition.
                GridDefinition Definition = TargetTask.LibrarySteps[List.GridStepName].Attributes.GridDefinition;

                if(!Definition.HasColumn(List.DisplayNameColumn))
                {
                    throw new MFException(MFErrors.InvalidColumn, "The grid list refers to a grid column (" + List.DisplayNameColumn + ") that no longer exists.");
                }
                if(!Definition.HasColumn(List.DatabaseValueColumn))
                {
                    throw new MFException(MFErrors.InvalidColumn, "The grid list refers to a grid column (" + List.DatabaseValueColumn + ")that no longer exists.");
                }

                if(List.FilterCount > 0)
                {
                    for(int i=0; i<List.FilterCount; i++)
                    {
                        if(!Definition.HasColumn(List.GetFilterColumn(i)))
                        {
                            throw new MFException(MFErrors.InvalidColumn, "The grid list has a filter that refers to a grid column (" + List.GetFilterColumn(i) + ") that doesn't exist.");
                        }

                        string ValueString = List.GetFilterValue(i);
                        if(Utility.IsStep(ValueString))
                        {
                            if(!TargetTask.LibrarySteps.HasStepName(Utility.ConvertStepName(ValueString)))
                            {
                                throw new MFException(MFErrors.InvalidValue, "The dynamic list has a filter value that refers to a step (" + Utility.ConvertStepName(ValueString) + ") that doesn't exist.");
                            }
                        }
                    }
                }

                return true;
            }

            // Step 3 - Verify Custom Query
            if(List.ListType == ListType.CustomQuery)
            {
                // Only step references pulled out of the SQL by Utility.GetStepReferences are
                // checked. The SQL itself is never run or parsed here.
                string[] References = Utility.GetStepReferences(List.SQL);

                foreach(string Reference in References)
                {
                    if(!TargetTask.LibrarySteps.HasStepName(Reference))
                    {
                            throw new MFException(MFErrors.InvalidValue, "The custom query on the list refers to a step (" + Reference + ") that doesn't exist.");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a value indicating whether a value is in the defined list.  Always returns true for non-list steps.
        /// Works for fixed and custom types, but not for dynamic and grid (has no meaning in either of those cases).
        /// </summary>
        public bool IsValidListValue(object Value)
        {
            // In the code, a null value returns false, and so does any list type other than
            // Static, once a list exists. Only a missing list returns true without a lookup.
            ListDefinition List = baseAttributes.ListDefinition;

            if(List == null)
            {
                return true;
            }

            if((Value == null) || (List.ListType != ListType.Static))
            {
                return false;
            }

            return List.FindIndexForValue(Value) != -1;
        }

        /// <summary>
        /// Attempts to match the database value to find an item in a static step, and if it finds it, return the corresponding display value.
        /// </summary>
        public string GetDisplayNameForListValue(object DatabaseValue)
        {
            // Returns null when there is no list, the list is not Static, the value is null, or no
            // item matches. Callers therefore cannot tell "not found" from "not applicable".
            ListDefinition List = baseAttributes.ListDefinition;

            if((List == null) || (List.ListType != ListType.Static) || (DatabaseValue == null))
            {
                return null;
            }

            int Index = List.FindIndexForValue(DatabaseValue);
            if(Index >= 0)
            {
                return List.GetDisplayName(Index);
            }

            return null;
        }

        /// <summary>
        /// References are rewritten as the exact token "{S:Name}". For example, renaming Qty to
        /// Count turns a filter "{S:Qty} + 1" into "{S:Count} + 1" but leaves "{S:Qty2}" untouched,
        /// because the closing brace is part of the pattern.
        /// </summary>
        public void StepRenamed(string OldStepName, string NewStepName)
        {
            // The LibraryTask will update each step one by one.  That way no step needs a reference to the owning library task.
            ListDefinition List = baseAttributes.ListDefinition;
            // The grid definition is handled apart from the list, because a step can have a list,
            // a grid definition, both or neither.
            GridDefinition Def = baseAttributes.GridDefinition;
            if(List != null)
            {
                if((List.ListType == ListType.Dynamic) || (List.ListType == ListType.Grid))
                {
                    if(List.FilterCount > 0)
                    {
                        // Go through all filters and replace any instances of this step name with the new name.
                        for(int i=0; i<List.FilterCount; i++)
                        {
                            // Each filter value is read, rewritten and stored back by index. A
                            // value without the token is stored back unchanged.
                            List.SetFilterValue(i, List.GetFilterValue(i).Replace("{S:" + OldStepName + "}", "{S:" + NewStepName + "}"));
                        }
                    }
                    if(List.ListType == ListType.Grid)
                    {
                        // A grid list also names its source step directly, without braces, so that
                        // name is compared and replaced as a whole.
                        if(List.GridStepName == OldStepName)
                        {
                            List.GridStepName = NewStepName;
                        }
                    }
                }
                else if(List.ListType == ListType.CustomQuery)
                {
                    List.SQL = List.SQL.Replace("{S:" + OldStepName + "}", "{S:" + NewStepName + "}");
                }

                // The edited list is assigned back to baseAttributes, and the grid definition
                // below is handled the same way.
                baseAttributes.ListDefinition = List;
            }
            if(Def != null)
            {
                // Replace old step name with new step name in grid subqueries and inputs
                Def.StepRenamed(OldStepName, NewStepName);

                baseAttributes.GridDefinition = Def;
            }

            // Now, let's check if the step is a multi-value and if there are any references to this step in the input's prompt.
            if((parent != null) && (parent.InputType == ResultType.MultiValueGrid) && (OldStepName != null) && (NewStepName != null))
            {
                // The prompt is rewritten only for MultiValueGrid steps with a parent, and only
                // when both names are non-null and the prompt contains "{S:" at all.
                string Prompt = parent.DefaultPrompt;
                if(Prompt.IndexOf("{S:") >= 0)
                {
                    Prompt = Prompt.Replace("{S:" + OldStepName + "}", "{S:" + NewStepName + "}");
                    parent.DefaultPrompt = Prompt;
                }
            }
        }

        /// <summary>
        /// Turns each "{S:Name}" token for the deleted step into the bare name, so "{S:Qty}"
        /// becomes the plain text "Qty" and is no longer a reference. The GridStepName of a grid
        /// list is left as it is here.
        /// </summary>
        public void StepDeleted(string DeletedStepName)
        {
            // The LibraryTask will update each step one by one.  That way no step needs a reference to the owning library task.
            ListDefinition List = baseAttributes.ListDefinition;
            // The grid definition handles the deleted step through its own StepDeleted, and the
            // result is stored back below.
            GridDefinition Def = baseAttributes.GridDefinition;
            if(List != null)
            {
                // Save the list type so we can decide what to do below.
                if((List.ListType == ListType.Dynamic) || (List.ListType == ListType.Grid))
                {
                    if(List.FilterCount > 0)
                    {
                        // Go through all filters and replace any instances of this step name with the default name.
                        for(int i=0; i<List.FilterCount; i++)
                        {
                            List.SetFilterValue(i, List.GetFilterValue(i).Replace("{S:" + DeletedStepName + "}", DeletedStepName));
                        }
                    }
                }
                else if(List.ListType == ListType.CustomQuery)
                {
                    List.SQL = List.SQL.Replace("{S:" + DeletedStepName + "}", DeletedStepName);
                }

                baseAttributes.ListDefinition = List;
            }
            if(Def != null)
            {
                // Replace old step name with new step name in grid subqueries and inputs
                Def.StepDeleted(DeletedStepName);

                baseAttributes.GridDefinition = Def;
            }
        }

        /// <summary>
        /// Acts only when this step has a Grid list fed by StepChanged. It tries to keep the list's
        /// display and value columns pointing at the same positions after the source grid's columns
        /// change.
        /// </summary>
        public void GridDefinitionChanged(GridDefinition OldDefinition, LibraryStep StepChanged)
        {
            ListDefinition List = baseAttributes.ListDefinition;
            GridDefinition Def = baseAttributes.GridDefinition;
            if(List != null)
            {
                if(List.ListType == ListType.Grid)
                {
                    if(StepChanged.StepName == List.GridStepName)
                    {
                        GridDefinition NewDef = StepChanged.Attributes.GridDefinition;

                        try
                        {
                            if(NewDef != null)
                            {
                                // A column that existed before but is missing now is taken to be
                                // renamed, and the name at the same position is used. For example,
                                // if old "Price" had GetColumnIndex 3 and became "Cost",
                                // NewDef[2].ColumnName gives "Cost". This assumes GetColumnIndex
                                // counts from 1.
                                if(OldDefinition.HasColumn(List.DisplayNameColumn) && !NewDef.HasColumn(List.DisplayNameColumn))
                                {
                                    List.DisplayNameColumn = NewDef[OldDefinition.GetColumnIndex(List.DisplayNameColumn)-1].ColumnName;
                                }
                                if(OldDefinition.HasColumn(List.DatabaseValueColumn) && !NewDef.HasColumn(List.DatabaseValueColumn))
                                {
                                    List.DatabaseValueColumn = NewDef[OldDefinition.GetColumnIndex(List.DatabaseValueColumn)-1].ColumnName;
                                }
                            }
                            else
                            {
                                // When the source step no longer has a grid definition, both
                                // column names are blanked, so a later VerifyList reports the
                                // missing columns.
                                List.DisplayNameColumn = "";
                                List.DatabaseValueColumn = "";
                            }
                        }
                        catch
                        {
                            // Any exception during the remapping clears both columns the same way
                            // as a missing definition.
                            List.DisplayNameColumn = "";
                            List.DatabaseValueColumn = "";
                        }
                    }
                }

                baseAttributes.ListDefinition = List;
            }
        }

        #region Properties
        /// <summary>
        /// Passes straight through to baseAttributes, with no validation and no change
        /// notification.
        /// </summary>
        public ListDefinition ListDefinition
        {
            get
            {
                return baseAttributes.ListDefinition;
            }
            set
            {
                baseAttributes.ListDefinition = value;
             }
        }

        /// <summary>
        /// Unlike ListDefinition, assigning a new grid definition notifies the owning task.
        /// </summary>
        public GridDefinition GridDefinition
        {
            get
            {
                return baseAttributes.GridDefinition;
            }
            set
            {
                // Assigning a definition equal to the current one does nothing. When the current
                // value is null no comparison is made, so even assigning null over null goes on to
                // notify.
                if((baseAttributes.GridDefinition != null) && baseAttributes.GridDefinition.Equals(value))
                {
                    return;
                }

                GridDefinition Old = baseAttributes.GridDefinition;
                baseAttributes.GridDefinition = value;
                if(parent != null)
                {
                    // The previous definition goes to parent.Parent.Parent through OnStepChange as
                    // GridDefinitionChanged. Attributes without a parent only store the new value.
                    parent.Parent.Parent.OnStepChange(LibraryStepChange.GridDefinitionChanged, parent, Old);
                }
            }
        }

        public Color BackColor
        {
            get
            {
                return baseAttributes.BackColor;
            }
            set
            {
                baseAttributes.BackColor = value;
            }
        }

        public Color ForeColor
        {
            get
            {
                return baseAttributes.ForeColor;
            }
            set
            {
                baseAttributes.ForeColor = value;
            }
        }

        public bool FontBold
        {
            get
            {
                return baseAttributes.Bold;
            }
            set
            {
                baseAttributes.Bold = value;
            }
        }

        /// <summary>
        /// Returns the plain object from GetValueAsObject, or null when no default is set. For a
        /// DateTime step set to "[NOW]", this is the stored token with Unspecified type.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if(baseAttributes.DefaultValue == null)
                {
                    return null;
                }
                else
                {
                    if(baseAttributes.DefaultValue != null)
                    {
                        return baseAttributes.DefaultValue.GetValueAsObject();
                    }
                    else
                    {
                        return baseAttributes.DefaultValue.ToString();
                    }
                }
            }
            // Follows the same "[NOW]" and empty-value rules as SetPreviousValues, but conversion
            // errors are rethrown with a message instead of being swallowed. Without a parent,
            // writes are ignored.
            set
            {
                if(parent != null)
                {
                    try
                    {
                        if((parent.InputType == ResultType.DateTime) && (value != null) && (value.ToString() == "[NOW]"))
                        {
                            baseAttributes.DefaultValue = new ResultValue(value, ResultType.Unspecified);
                        }
                        else
                        {
                            // Only an empty string counts as "no default". Other values are
                            // converted to the parent's input type.
                            baseAttributes.DefaultValue = ((value == null) || ((value is string) && (value.ToString().Length == 0))) ? null : new ResultValue(value, parent.InputType);
                        }
                    }
                    catch(Exception ex)
                    {
                        throw new Exception("The default value is invalid.  " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike DefaultValue, the getter returns the stored ResultValue itself, not its plain
        /// object.
        /// </summary>
        public object MinimumValue
        {
            get
            {
                return baseAttributes.MinValue;
            }
            set
            {
                try
                {
                    if(parent != null)
                    {
                        // Null or an empty string clears the bound. Nothing here compares it with
                        // MaximumValue; ValidateLibraryStepAttributes checks values against both
                        // bounds later.
                        baseAttributes.MinValue = ((value == null) || ((value is string) && (value.ToString().Length == 0))) ? null : new ResultValue(value, parent.InputType);
                    }
                }
                catch(Exception ex)
                {
                    throw new Exception("The minimum value is invalid.  " + ex.Message);
                }
            }
        }

        public object MaximumValue
        {
            get
            {
                return baseAttributes.MaxValue;
            }
            set
            {
                try
                {
                    if(parent != null)
                    {
                        // Follows the same rules as MinimumValue: null or an empty string clears
                        // the bound, conversion errors are rethrown, and writes without a parent
                        // are ignored.
                        baseAttributes.MaxValue = ((value == null) || ((value is string) && (value.ToString().Length == 0))) ? null : new ResultValue(value, parent.InputType);
                    }
                }
                catch(Exception ex)
                {
                    throw new Exception("The maximum value is invalid.  " + ex.Message);
                }
            }
        }

        public string Format
        {
            get
            {
                return baseAttributes.Format;
            }
            set
            {
                // Attributes without a parent keep the format loaded by SetPreviousValues, and
                // writes here are ignored.
                if(parent != null)
                {
                    baseAttributes.Format = value;
                }
            }
        }

        public string GroupName
        {
            get
            {
                return baseAttributes.GroupName;
            }
            // Only code inside the assembly can set the group name. ValidateLibraryStepAttributes
            // may clear it when the group is missing.
            internal set
            {
                baseAttributes.GroupName = value;
            }
        }

        public bool AllowSetFromWeb
        {
            get
            { 
                return baseAttributes.WebSetAllowed;
            }
            set
            {
                // Stored in baseAttributes as WebSetAllowed. Writes are ignored when there is no
                // parent.
                if(parent != null)
                {
                    baseAttributes.WebSetAllowed = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Only drops references and releases nothing else. The instance must not be used after
        /// this call.
        /// </summary>
        public void Dispose()
        {
            baseAttributes = null;
            parent = null;
        }
    }

    /// <summary>
    /// Task-level settings that the owning task keeps in step with step renames and deletions. They
    /// are written by Serialize and read back by the MFSerializer constructor, which must match its
    /// field order.
    /// </summary>
    public class TaskAttributes : MFISerialize, IDisposable
    {
        /// <summary>
        /// The step-name fields use an empty string for "none". The setters turn null into "", and
        /// OnStepDeleted resets a field to "".
        /// </summary>
        private string syncStatusStep = "";
        private string syncMessageStep = "";
        private string errorStep = "";
        private string timerStep = "";
        /// <summary>
        /// Zero means no timer. Setting the interval to zero also clears timerStep.
        /// </summary>
        private UInt32 timerIntervalSeconds;
        private string messageStep = "";
        /// <summary>
        /// Holds the task icon. The Image setter shrinks anything larger than 256 pixels on a side.
        /// </summary>
        private Bitmap appImage;
        private AuthoringAttributes authoringAttributes;
        /// <summary>
        /// Both constructors overwrite this starting value, with the current version or with the
        /// version read from the stream.
        /// </summary>
        private string lastValidatedVersion = "4.7.0.0064";
        private string lastCustomerLicenseKey = "";

        // This function is called by the library task when it is constructed.
        internal TaskAttributes(LibraryTask Task)
        {
            // A new task gets fresh authoring attributes tied to it and is marked as validated on
            // the current version.
            authoringAttributes = new AuthoringAttributes(Task);
            lastValidatedVersion = Utility.CurrentVersion;
            // The license key is copied only when the task has a connection with license info.
            // Otherwise it stays "".
            if(Task.DBConnection != null && Task.DBConnection.LicenseInfo != null && Task.DBConnection.LicenseInfo.LicenseKey != lastCustomerLicenseKey)
            {
                lastCustomerLicenseKey = Task.DBConnection.LicenseInfo.LicenseKey;
            }
        }

        /// <summary>
        /// Each special-step field that is non-empty and equal to the old name takes the new name.
        /// Several fields may name the same step, and all of them are updated.
        /// </summary>
        public void OnStepRenamed(string OldStepName, string NewStepName)
        {
            // Check all step names referenced here to see if they have changed.
            if((syncStatusStep != null) && (syncStatusStep.Length > 0) && (OldStepName == syncStatusStep))
            {
                syncStatusStep = NewStepName;
            }
            if((syncMessageStep != null) && (syncMessageStep.Length > 0) && (OldStepName == syncMessageStep))
            {
                syncMessageStep = NewStepName;
            }
            if((errorStep != null) && (errorStep.Length > 0) && (OldStepName == errorStep))
            {
                errorStep = NewStepName;
            }
            if((timerStep != null) && (timerStep.Length > 0) && (OldStepName == timerStep))
            {
                timerStep = NewStepName;
            }
            if((messageStep != null) && (messageStep.Length > 0) && (OldStepName == messageStep))
            {
                messageStep = NewStepName;
            }
        }

        /// <summary>
        /// Each field naming the deleted step is reset to "", which turns that feature off instead
        /// of leaving a dangling name.
        /// </summary>
        public void OnStepDeleted(string StepName)
        {
            if(StepName == syncStatusStep)
            {
                syncStatusStep = "";
            }
            if(StepName == syncMessageStep)
            {
                syncMessageStep = "";
            }
            if(StepName == errorStep)
            {
                errorStep = "";
            }
            if(StepName == timerStep)
            {
                timerStep = "";
            }
            if(StepName == messageStep)
            {
                messageStep = "";
            }
        }

		public string SyncStatusStep
		{
			get
			{
				return syncStatusStep;
			}
			set
			{
				syncStatusStep = (value == null) ? "" : value;
			}
		}

		public string SyncMessageStep
		{
			get
			{
				return syncMessageStep;
			}
			set
			{
				syncMessageStep = (value == null) ? "" : value;
			}
		}

		public string ErrorStep
		{
			get
			{
				return errorStep;
			}
			set
			{
				errorStep = (value == null) ? "" : value;
			}
		}

        public string TimerStep
        {
            get
            {
                return timerStep;
            }
            set
            {
                timerStep = (value == null) ? "" : value;
            }
        }

        /// <summary>
        /// Setting a nonzero interval does not assign a timer step; that is done through TimerStep.
        /// </summary>
        public UInt32 TimerIntervalSeconds
        {
            get
            {
                return timerIntervalSeconds;
            }
            set
            {
                if(value == 0)
                {
                    // Clearing the interval also clears the step, so a timer step never stays set
                    // with no interval through this setter.
                    timerStep = "";
                    timerIntervalSeconds = 0;
                }
                else
                {
                    timerIntervalSeconds = value;
                }
            }
        }

        public string MessageStep
        {
            get
            {
                return messageStep;
            }
            set
            {
                messageStep = (value == null) ? "" : value;
            }
        }

        public Bitmap Image
        {
            get
            {
                return appImage;
            }
            set
            {
                if(value == null)
                {
                    appImage = null;
                }
                else
                {
                    // First, let's make sure the image size is below our limits.  If it's too big, we'll scale it down.
                    Bitmap tmpBitmap = value;
                    // Images no larger than 256x256 are stored as the same Bitmap object that was
                    // passed in.
                    if((tmpBitmap.Width > 256) || (tmpBitmap.Height > 256))
                    {
                        // DrawPictureZoomed is called without a Graphics and is used here only for
                        // the rectangle it returns within the 256x256 box.
                        Rectangle ImageRect = UI.DrawPictureZoomed(null, value, new Rectangle(0, 0, 256, 256), StringAlignment.Near, StringAlignment.Near, 1.0, false);

                        // The image is drawn into a new bitmap of the returned size, cleared to
                        // transparent first, so any unused area stays transparent.
                        tmpBitmap = new Bitmap(ImageRect.Width, ImageRect.Height);
                        using(Graphics graphic = Graphics.FromImage(tmpBitmap))
                        {
                            graphic.Clear(Color.Transparent);
                            graphic.DrawImage(value, ImageRect);
                        }
                    }
                    appImage = tmpBitmap;
                }
            }
        }

        public AuthoringAttributes AuthoringAttributes
        {
            get
            {
                return authoringAttributes;
            }
        }

        public string LastValidatedOnVersion
        {
            get
            {
                return lastValidatedVersion;
            }
        }

        //*******************************************************************************************************************
        //
        // Summary:
        //      Update the validated version to the current version.
        //
        //*******************************************************************************************************************
        public void UpdateVersion()
        {
            // Sets the stored version to Utility.CurrentVersion.
            lastValidatedVersion = Utility.CurrentVersion;
        }

        public string LastCustomerLicenseKey
        {
            get
            {
                return lastCustomerLicenseKey;
            }
        }

        /// <summary>
        /// Returns true only when the connection has license info whose key differs from the stored
        /// one, and in that case stores the new key. A null connection or missing license info
        /// returns false and changes nothing.
        /// </summary>
        public bool UpdateCustomerKey(DBConnection Connection)
        {
            if(Connection != null && Connection.LicenseInfo != null)
            {
                string Key = Connection.LicenseInfo.LicenseKey;
                if(lastCustomerLicenseKey != Key)
                {
                    lastCustomerLicenseKey = Key;
                    return true;
                }
                return false;
            }

            return false;
        }

		// This method should be called during deployment.  It updates the customer key and
		// returns a scheduled copy of this set of attributes.
        public ScheduledTaskAttributes CloneForDeploy(DBConnection Connection)
		{
            UpdateCustomerKey(Connection);
			// The scheduled copy gets the current strings, the same appImage object, the timer
			// settings and only the workflow part of the authoring attributes.
			return new ScheduledTaskAttributes(syncStatusStep, syncMessageStep, errorStep, lastValidatedVersion, lastCustomerLicenseKey, appImage, timerStep, timerIntervalSeconds, authoringAttributes.GetWorkflowAuthoringAttributes(), messageStep);
		}

		public static TaskAttributes LoadFromBytes(byte[] Bytes)
		{
			// The header test needs more than six bytes, a first byte of 6, and then "MFS". When
			// it passes, a string and an Int32 are read and discarded before the attributes.
			MFSerializer Serializer = new MFSerializer(Bytes, false);
			// If there is a preamble, skip over it here, we just want to load the attribute bytes
			if((Bytes.Length > 6)&&(Bytes[0] == 6) && (Bytes[1] == 'M') && (Bytes[2] == 'F') && (Bytes[3] == 'S'))
			{
				Serializer.GetString();
				Serializer.GetInt32();
			}

			TaskAttributes Retval = null;
			try
			{
				// A LIBRARYTASK context is registered with a null value before the attributes are
				// read. The deserializing constructor reads that context for older streams.
				Serializer.AddContext("LIBRARYTASK", null);
				// Any failure while reading is swallowed and the method returns null. The finally
				// block closes the serializer on both paths.
				Retval = Serializer.GetObject<TaskAttributes>();
			}
			catch 
			{
			}
			finally
			{
				Serializer.Close();
			}
			return Retval;
		}

        public void Serialize(MFSerializer Serializer)
        {
            // The leading version byte tells the reader which fields follow. Fields are appended
            // in the order the constructor reads them, so a new field goes at the end with a
            // higher version and a matching branch on load.
            Serializer.PushByte((byte)8);

            // Save the step names that make up special steps.
            Serializer.PushString(syncStatusStep);
            Serializer.PushString(syncMessageStep);

            // This section relates to the actual task, not the way it was deployed.
            Serializer.PushObject<AuthoringAttributes>(authoringAttributes);
            Serializer.PushString(lastValidatedVersion);

            // Save the remaining special steps (errors, etc.)
            Serializer.PushString(errorStep);
            
            // Save the app's icon.
            if(appImage == null)
            {
                // A flag byte of 0 or 1 comes before the icon, so a missing image costs one byte
                // and the reader knows whether image data follows.
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                Serializer.PushImage(appImage);
            }

            // Save the timer step and timer interval.
            Serializer.PushString(timerStep);
            // The interval is written as a signed Int32. Convert.ToInt32 throws OverflowException
            // for values above Int32.MaxValue.
            Serializer.PushInt32(Convert.ToInt32(timerIntervalSeconds));

            // Save the step used to display user messages.
            Serializer.PushString(messageStep);

            // Save the last validated customer key
            Serializer.PushString(lastCustomerLicenseKey);
        }

		internal TaskAttributes(MFSerializer Serializer)
		{
			// Each later field is read only when Version is high enough. Otherwise it gets the
			// default noted in its branch.
			byte Version = Serializer.GetByte();

            // Load the step names that make up special steps.
            syncStatusStep = Serializer.GetString();
			syncMessageStep = Serializer.GetString();

            // Authoring attributes are stored as an object from version 5. Versions 2 to 4 have a
            // flag byte, where 1 means inline data and anything else means new attributes for the
            // context task. Earlier versions need a LIBRARYTASK context.
            if(Version >= 5)
            {
                authoringAttributes = Serializer.GetObject<AuthoringAttributes>();
            }
            else if(Version >= 2)
            {
                // In version 2 the authoring attributes members were serialized inline.  This got changed in version 5.
				// Need to verify that the attributes are still associated with the task.  We don't want them to point to null.
				if(Serializer.GetByte() == 1)
				{
                    authoringAttributes = new AuthoringAttributes(Serializer);
				}
				else
				{
                    LibraryTask Task = Serializer.GetContext("LIBRARYTASK") as LibraryTask;
                    authoringAttributes = new AuthoringAttributes(Task);
				}
            }
			else
			{
				if(Serializer.HasContext("LIBRARYTASK"))
				{
					LibraryTask Task = Serializer.GetContext("LIBRARYTASK") as LibraryTask;
                    authoringAttributes = new AuthoringAttributes(Task);
				}
				else
				{
					// Without a context there is no task to attach new authoring attributes to, so
					// pre-version-2 data cannot load.
					throw new Exception("A library task context is required to deserialize task attributes.");
				}
			}

			if(Version >= 3)
			{
				// Load the version to know if some upgrade is needed.
				lastValidatedVersion = Serializer.GetString();
			}
			else			// We want to take them to the lowest version where steps needed to be validated after upgrade.
			{
				// This three-part value is turned into four parts by the step below.
				lastValidatedVersion = "4.7.0064";
			}

			// Three-part versions gain a "0" as their third part. For example "4.7.0064" splits
			// into 4, 7 and 0064 and becomes "4.7.0.0064". Other part counts are kept as they are.
			string[] Pieces = lastValidatedVersion.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			if(Pieces.Length == 3)
			{
				lastValidatedVersion = Pieces[0] + "." + Pieces[1] + "." + "0" + "." + Pieces[2];
			}

            if(Version >= 4)
            {
                // Load the error step to show when there is an error running.
                errorStep = Serializer.GetString();
            }
            else
            {
                errorStep = "";
            }

            // Load the app's icon.
            if(Version >= 5)
            {
                // Reads the flag byte written by Serialize, where 1 means image data follows.
                if(Serializer.GetByte() == 1)
                {
                    appImage = Serializer.GetImage();
                }
                else
                {
                    appImage = null;
                }
            }
            else
            {
                appImage = null;
            }

            if(Version >= 6)
            {
                // Load the timer step and timer interval.
                timerStep = Serializer.GetString();
                // Convert.ToUInt32 throws if the stored Int32 is negative.
                timerIntervalSeconds = Convert.ToUInt32(Serializer.GetInt32());
            }
            else
            {
                timerStep = "";
                timerIntervalSeconds = 0;
            }

            // Streams from before version 7 have no message step, so it becomes "".
            if(Version >= 7)
            {
                // Load the step used to display user messages.
                messageStep = Serializer.GetString();
            }
            else
            {
                messageStep = "";
            }

            // Version 8 is the current layout written by Serialize. Older streams get an empty
            // license key.
            if(Version >= 8)
            {
                // Load the last validated customer key
                lastCustomerLicenseKey = Serializer.GetString();
            }
            else
            {
                lastCustomerLicenseKey = "";
            }
        }

        public void Dispose()
        {
            // Disposes the authoring attributes and drops them. The image and the step names are
            // left as they are.
            if(authoringAttributes != null)
            {
                authoringAttributes.Dispose();
                authoringAttributes = null;
            }
        }
    }
}
