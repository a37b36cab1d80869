/*
 * Provides the authoring helpers: name cleanup, equality checks, step-reference rewriting and
 * validation, reference gathering, HTML documentation, workflow configuration previews, shared
 * theme state and default screen layouts. Reference gathering recurses from a task into its steps
 * and workflow collections. Each enabled workflow function that implements MFFunctionReferences
 * adds what it uses to one TaskReferences object, and GenerateDocumentation reads that object to
 * write its reference sections. The screen-layout helpers build proxy controls on a temporary
 * PageViewPanelThumb and store them as MFControl records; the thumbnail helpers later rebuild live
 * controls from those records and paint them into bitmaps. The theme fields are static and shared,
 * so LoadThemes must run before SelectedTheme or the SelectedThemeIndex setter is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// The class's own members are all static, and the two theme fields below are its only state,
    /// shared by every caller in the process; the nested classes hold the only per-instance state.
    /// </summary>
    public class AuthoringUtility
    {
        /// <summary>
        /// Null until LoadThemes either loads the stored set or falls back to the defaults.
        /// LoadThemes does nothing once this is set, and no shown code resets it, so preferences
        /// are read at most once per process.
        /// </summary>
        private static TelleRa.DotNet.ScreenDesign.Themes themes = null;
        /// <summary>
        /// Position of the selected theme within themes. The SelectedThemeIndex setter clamps it to
        /// the loaded range, while LoadThemes assigns the stored preference exactly as it is read.
        /// </summary>
        private static int selectedThemeIndex;

        public static string MakeValidDBName(string Name)
        {
            // Based on the name given in the string argument, 
            // returns a valid database name.
            //
            //    Valid characters are letters, digits and
            //    underscore.
            //    May not be prefixed with digit.


            string Result = Name;
            char[] ResultChars = Result.ToCharArray();
            char MyChar = 'a';

            // Walks from the end so that Remove at index i never shifts characters that are still
            // to be checked; a forward walk would skip the character after each removal. Example:
            // "Order #2" loses '#' and the space and becomes "Order2". char.IsLetterOrDigit
            // accepts any Unicode letter, so a name such as "Café" is kept unchanged.
            for (int i = ResultChars.Length - 1; i >= 0; i--)
            {
                bool RemoveChar = true;
                MyChar = ResultChars[i];
                if (char.IsLetterOrDigit(MyChar) || MyChar == '_')
                {
                    RemoveChar = false;
                }
                if (MyChar == ' ')
                {
                    RemoveChar = true;
                }
                if (RemoveChar)
                {
                    Result = Result.Remove(i, 1);
                }
            }

            // Check to make sure it doesn't start with a number.
            if (Result.Length > 0 && char.IsDigit(Result[0]))
            {
                // Example: "1st Step" becomes "MF1stStep". The prefix is chosen from the first
                // character that remains after removal.
                Result = "MF" + Result;
            }
            // Reached when every character was removed, as with "!!!" or "", so callers always
            // receive a non-empty name.
            if (Result.Length == 0)
            {
                Result = "BAD_NAME";
            }

            return Result;
        }

        /// <summary>
        /// Does a comparison of two lists and returns
        /// true if both lists are of the same size and equal content.
        /// </summary>
        public static bool ListsEqual<T>(List<T> ListOne, List<T> ListTwo)
        {
            // Two null lists count as equal and exactly one null list counts as unequal; these
            // checks keep the Count reads below from touching null.
            if (ListOne == null && ListTwo == null)
                return true;
            if (ListOne == null && ListTwo != null || ListOne != null && ListTwo == null)
                return false;

            int Count = ListOne.Count;
            // Lists of different lengths are unequal without any element being checked. Elements
            // are compared pairwise by position with Equals, so [1,2] and [2,1] differ. For
            // reference types that do not override Equals, two separate objects with equal
            // contents also differ.
            bool Result = Count == ListTwo.Count;

            if (Result)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (!ListOne[i].Equals(ListTwo[i]))
                    {
                        Result = false;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Does a comparison of two step criteria objects and returns
        /// true if they're interchangable.  This method could return
        /// true even if the objects were physically two separate objects.
        /// </summary>
        public static bool CriteriaEqual(TelleRa.DotNet.Database.MFCriteria CriteriaOne, TelleRa.DotNet.Database.MFCriteria CriteriaTwo)
        {
            // Null handling follows ListsEqual: both null is equal and one null is unequal, so
            // Serialize is never called with null.
            if (CriteriaOne == null && CriteriaTwo == null)
                return true;
            if (CriteriaOne == null && CriteriaTwo != null || CriteriaOne != null && CriteriaTwo == null)
                return false;

            // Both criteria are serialized with MFSerializer and the byte arrays are compared.
            // Equality therefore means an identical serialized form, not the same instance: every
            // field the serializer writes takes part, and anything it leaves out is ignored.
            byte[] CriteriaOneBytes = TelleRa.DotNet.Serialization.MFSerializer.Serialize(CriteriaOne);
            byte[] CriteriaTwoBytes = TelleRa.DotNet.Serialization.MFSerializer.Serialize(CriteriaTwo);

            return TelleRa.DotNet.Utility.BytesEqual(CriteriaOneBytes, CriteriaTwoBytes);
        }
        /// <summary>
        /// Does a comparison of two external db connection objects and returns
        /// true if they're interchangable.  This method could return
        /// true even if the objects were physically two separate objects.
        /// </summary>
        public static bool ExternalDBConnectionEqual(TelleRa.DotNet.Database.ExternalDBConnectionInfo ExtConnOne, TelleRa.DotNet.Database.ExternalDBConnectionInfo ExtConnTwo)
        {
            if (ExtConnOne == null && ExtConnTwo == null)
                return true;
            if (ExtConnOne == null && ExtConnTwo != null || ExtConnOne != null && ExtConnTwo == null)
                return false;

            // All eleven listed properties must match. String properties compare with ==, which is
            // ordinal and case-sensitive, so "Server1" and "server1" count as different
            // connections. Properties not named in this condition do not affect the result.
            if (ExtConnOne.ConnectionDescription == ExtConnTwo.ConnectionDescription &&
                ExtConnOne.CustomConnectionString == ExtConnTwo.CustomConnectionString &&
                ExtConnOne.DatabaseName == ExtConnTwo.DatabaseName &&
                ExtConnOne.DisplayName == ExtConnTwo.DisplayName &&
                ExtConnOne.ServerLogin == ExtConnTwo.ServerLogin &&
                ExtConnOne.ServerName == ExtConnTwo.ServerName &&
                ExtConnOne.ServerPassword == ExtConnTwo.ServerPassword &&
                ExtConnOne.Type == ExtConnTwo.Type &&
                ExtConnOne.UseDirect == ExtConnTwo.UseDirect &&
                ExtConnOne.UseODBC == ExtConnTwo.UseODBC &&
                ExtConnOne.UseWindowsAuthentication == ExtConnTwo.UseWindowsAuthentication)
                return true;

            return false;
        }

        /// <summary>
        /// Converts references in workflow in the format of "{S:Step Name}" to "Step Name".
        /// </summary>
        /// <param name="SourceString">The string value to replace step references in.  This
        /// string value is not modified by this method and a new string value containing
        /// the replacement is returned.</param>
        public static string ReplaceStepReferences(string SourceString)
        {
            // Utility.GetStepReferences supplies the names found inside "{S:...}" tags, and each
            // tag is replaced by its name in double quotes. Example: "Total is {S:Qty}" becomes
            // "Total is \"Qty\"". A name listed twice is harmless, because the second Replace
            // finds nothing left to change.
            string[] References = DotNet.Utility.GetStepReferences(SourceString);

            foreach (string s in References)
            {
                SourceString = SourceString.Replace("{S:" + s + "}", "\"" + s + "\"");
            }

            return SourceString;
        }


        /// <summary>
        /// Updates references in workflow in the format of "{S:Step Name}" to
        /// "{S:New Step Name}".
        /// </summary>
        /// <param name="SourceString">The string value to replace step references in.  This
        /// string value is not modified by this method and a new string value containing
        /// the replacement is returned.</param>
        public static string UpdateStepReferences(string SourceString, string OldStepName, string NewStepName)
        {
            // Null input returns null instead of throwing. Only exact, case-sensitive matches of
            // the old tag are rewritten, so renaming "Qty" leaves "{S:qty}" untouched.
            if (SourceString == null)
                return null;

            return SourceString.Replace("{S:" + OldStepName + "}", "{S:" + NewStepName + "}");
        }


        /// <summary>
        /// Removes step references in the format of "{S:StepName}" from the source string.
        /// </summary>
        /// <param name="SourceString">The string value to remove step references from.
        /// This string value is not modified by this method; a new string containing
        /// the replacement is produced.</param>
        /// <param name="StepName">The step name to remove references to.</param>
        public static string RemoveStepReferences(string SourceString, string StepName)
        {
            // The whole tag, braces included, is removed, and text on either side is joined
            // directly. Example: "A{S:Qty}B" with StepName "Qty" gives "AB".
            return SourceString.Replace("{S:" + StepName + "}", "");
        }


        /// <summary>
        /// Verifies that the external connection information contains references in string values
        /// or in object definitions to steps that do not exist in the specified task and raises
        /// an exception if such a condition exists.
        /// </summary>
        /// <param name="ExternalConnectionInfo">The external connection information object to
        /// validate for step references.  If this parameter is null no verification is done.</param>
        /// <param name="LibraryTask">The Task used to verify and validate the contents of the external
        /// connection information object.  If this parameter is null no verification is done.
        /// An exception is thrown if the ExternalConnectionInfo object contains string values or
        /// object definitions that refer to steps that do not exist in the specified task.</param>
        public static void ValidateExternalDBConnectionInfo(TelleRa.DotNet.Database.ExternalDBConnectionInfo ExternalConnectionInfo, LibraryTask LibraryTask)
        {
            // If either argument is null there is nothing to check, and the method returns without
            // error.
            if (ExternalConnectionInfo == null || LibraryTask == null)
                return;

            // Each of these four fields may hold a step reference instead of a literal value. Only
            // values that Utility.IsStep recognizes are checked, by looking up the name that
            // ConvertStepName extracts. Fields are checked in this order, and the first missing
            // step throws a message naming that field.
            if (DotNet.Utility.IsStep(ExternalConnectionInfo.ServerName) && !LibraryTask.LibrarySteps.HasStepName(DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerName)))
                throw new Exception("The step \"" + DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerName) + "\" used for the server name is not a valid step in this app.");
            if (DotNet.Utility.IsStep(ExternalConnectionInfo.DatabaseName) && !LibraryTask.LibrarySteps.HasStepName(DotNet.Utility.ConvertStepName(ExternalConnectionInfo.DatabaseName)))
                throw new Exception("The step \"" + DotNet.Utility.ConvertStepName(ExternalConnectionInfo.DatabaseName) + "\" used for the database name is not a valid step in this app.");
            if (DotNet.Utility.IsStep(ExternalConnectionInfo.ServerLogin) && !LibraryTask.LibrarySteps.HasStepName(DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerLogin)))
                throw new Exception("The step \"" + DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerLogin) + "\" used for the server login is not a valid step in this app.");
            if (DotNet.Utility.IsStep(ExternalConnectionInfo.ServerPassword) && !LibraryTask.LibrarySteps.HasStepName(DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerPassword)))
                throw new Exception("The step \"" + DotNet.Utility.ConvertStepName(ExternalConnectionInfo.ServerPassword) + "\" used for the server password is not a valid step in this app.");

            // A custom connection string may embed several step tags. ConfirmStepReferences is
            // asked to throw so that its message, which names the missing step, can be appended to
            // the more general text here. Only that message is carried into the new exception; the
            // original exception object is not attached.
            if (ExternalConnectionInfo.CustomConnectionString != null && ExternalConnectionInfo.CustomConnectionString.Length > 0)
            {
                try
                {
                    ConfirmStepReferences(ExternalConnectionInfo.CustomConnectionString, LibraryTask, true);
                }
                catch (Exception ex)
                {
                    throw new Exception("The external connection information contains a custom connection string with step references that do not exist on this app.  " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Checks every "{S:...}" tag in SourceString against the task's steps and stops at the
        /// first one that is missing. It then throws when ThrowException is true and returns false
        /// otherwise. It returns true when every tag resolves or when the string has no tags.
        /// </summary>
        public static bool ConfirmStepReferences(string SourceString, LibraryTask TargetTask, bool ThrowException)
        {
            string[] References = null;

            References = DotNet.Utility.GetStepReferences(SourceString);

            // See that each of the references exist.
            for (int i = 0; i < References.Length; i++)
            {
                if (!TargetTask.LibrarySteps.HasStepName(References[i]))
                {
                    if (ThrowException)
                    {
                        throw new Exception("The step \"" + References[i] + "\" is not a step in this app.");
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        public static void ConfirmStepReference(string StepReference, LibraryTask TargetTask, bool AllowNullOrBlank)
        {
            // Confirms that the given step reference is either a step name or an "{S:Step Name}" reference that refers to a step
            // that exists in the specified task object.  This method throws an exception if the reference is invalid or if
            // the step name doesn't exist.
            if (!AllowNullOrBlank && string.IsNullOrEmpty(StepReference))
                throw new Exception("A required step reference is missing or invalid.");

            // Null or "" ends the check here. When AllowNullOrBlank is false, the test above has
            // already thrown for these values, so this return is reached only when blanks are
            // allowed.
            if (StepReference == null || StepReference.Length == 0)
                return;

            // Accepts both forms. When IsStep recognizes the string as a reference,
            // ConvertStepName extracts the bare name; otherwise the string itself is taken as the
            // step name. Both forms lead to the same HasStepName lookup.
            string StepName = DotNet.Utility.IsStep(StepReference) ? DotNet.Utility.ConvertStepName(StepReference) : StepReference;                

            if (!TargetTask.LibrarySteps.HasStepName(StepName))
                throw new Exception("The step \"" + StepName + "\" is not a step in this app.");
        }


        public static void ConfirmCriteria(TelleRa.DotNet.Database.MFCriteria Criteria, LibraryTask TargetTask)
        {
            // A null criteria object has nothing to validate.
            if (Criteria == null)
                return;

            List<string> StepReferences = Criteria.GetStepReferences();

            string CheckForName = null;

            foreach (string StepRef in StepReferences)
            {
                // References from MFCriteria.GetStepReferences may be tags or bare names, and they
                // are normalized as in ConfirmStepReference before the lookup. The first name that
                // is not a step of TargetTask throws, naming that step.
                CheckForName = DotNet.Utility.IsStep(StepRef) ? DotNet.Utility.ConvertStepName(StepRef) : StepRef;                

                if (!TargetTask.LibrarySteps.HasStepName(CheckForName))
                    throw new Exception("The criteria contains a step reference to \"" + CheckForName + "\" which isn't a step on this app.");
            }
        }


        /// <summary>
        /// Gets the task references used by the specified library task object.
        /// </summary>
        /// <param name="Task">The library task to get the references for.  Only the current version
        /// of the library task is parsed; prior versions are not analyzed.  The library task must
        /// be loaded into memory to produce valid results.  This method only parses what is loaded
        /// at the library steps, library step references, and library workflow levels.  It doenst
        /// parse the compiled app or the source app itself.</param>
        public static TaskReferences GetReferences(LibraryTask Task, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            // TR is the result. PlaceHolder gathers only app-level references, and it is merged
            // into TR with a null step so those entries stay separate from the per-step entries
            // added in the loop below.
            TaskReferences TR = new TaskReferences(Task);
            TaskReferences PlaceHolder = new TaskReferences(Task);

            // Get app level references from these items:
            // Sync Message Step
            // Sync Status Step
            // Error Step
            // Timer Step
            // Incoming Message Step
            //
            // And any steps used in app level workflow pushed into the placeholder task refs.
            if (Task.Attributes.SyncMessageStep != null)
                PlaceHolder.AddStep(Task.Attributes.SyncMessageStep);
            if (Task.Attributes.SyncStatusStep != null)
                PlaceHolder.AddStep(Task.Attributes.SyncStatusStep);
            if (Task.Attributes.ErrorStep != null)
                PlaceHolder.AddStep(Task.Attributes.ErrorStep);
            // The timer and message steps are skipped when empty as well as when null, while the
            // three steps above are checked only for null.
            if (Task.Attributes.TimerStep != null && Task.Attributes.TimerStep.Length > 0)
                PlaceHolder.AddStep(Task.Attributes.TimerStep);
            if (Task.Attributes.MessageStep != null && Task.Attributes.MessageStep.Length > 0)
                PlaceHolder.AddStep(Task.Attributes.MessageStep);

            // The task's own workflow collection is scanned by the collection overload. Its
            // results go into the placeholder as well, so app-level workflow counts as app
            // references.
            PlaceHolder.AddReferences(AuthoringUtility.GetReferences(Task.Workflow, WorkflowEngine));

            // The null step marks these entries as app-level. GenerateDocumentation later reads
            // them under TaskReferences.TaskReference.
            TR.AddStepReferences(null, PlaceHolder);

            // For each step, get the list references and pass through to the step
            // references method... continue on with the recursion.
            LibraryStepCollection Steps = Task.LibrarySteps;
            LibraryStep Step;
            int c = Steps.Count;
            // Each non-deleted step gets its own TaskReferences from the step overload, which also
            // recurses into that step's workflow. TR files the result under the step, and
            // DocumentStep later looks it up by step name.
            for (int i = 0; i < c; i++)
            {
                Step = Steps[i];
                if (!Step.IsDeleted)
                    TR.AddStepReferences(Step, GetReferences(Step, WorkflowEngine));
            }

            return TR;
        }


        /// <summary>
        /// Gets the references used by the specified library step object.
        /// </summary>
        /// <param name="Step">The library step to parse for references.</param>
        public static TaskReferences GetReferences(LibraryStep Step, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            // Step.Parent.Parent is the owning LibraryTask, the same object this file passes as a
            // task elsewhere, for example to ApplyStyleToControl and to the PageViewPanelThumb
            // constructor.
            TaskReferences SR = new TaskReferences(Step.Parent.Parent);

            DotNet.Database.ListDefinition List = Step.Attributes.ListDefinition;

            #region Gather List References
            // The first thing we need to do is get the list references if the step uses a list.
            if (List != null)
            {
                // A dynamic list reads from one table, so both the displayed column and the
                // stored-value column count as column references on that table.
                if (List.ListType == TelleRa.Database.ListType.Dynamic)
                {
                    SR.AddColumn(List.TableName, List.DisplayNameColumn);
                    SR.AddColumn(List.TableName, List.DatabaseValueColumn);
                }
                else if (List.ListType == TelleRa.Database.ListType.CustomQuery)
                {
                    // We have to manually find the step references here, because it isn't stored
                    // at the step level, but individual list level  :S
                    string[] StepListRefs = DotNet.Utility.GetStepReferences(List.SQL);
                    // Each tag in the custom SQL becomes a step reference. The SQL text adds no
                    // table or column references here.
                    foreach (string StepListRef in StepListRefs)
                    {
                        SR.AddStep(StepListRef);
                    }
                }
                else if (List.ListType == TelleRa.Database.ListType.Grid)
                {
                    // A grid-sourced list depends on the grid step that feeds it.
                    SR.AddStep(List.GridStepName);
                }

                // Get References out of filters
                if (List.ListType == TelleRa.Database.ListType.Dynamic || List.ListType == TelleRa.Database.ListType.Grid)
                {
                    // For dynamic lists, each filter column is recorded as a column of the list's
                    // table. For both dynamic and grid lists, a filter value that IsStep
                    // recognizes adds a step reference; literal filter values add nothing. AddStep
                    // receives the filter value as stored, without ConvertStepName.
                    for (int i = 0; i < List.FilterCount; i++)
                    {
                        if (List.ListType == TelleRa.Database.ListType.Dynamic)
                        {
                            SR.AddColumn(List.TableName, List.GetFilterColumn(i));
                        }

                        if (DotNet.Utility.IsStep(List.GetFilterValue(i)))
                        {
                            SR.AddStep(List.GetFilterValue(i));
                        }
                    }
                }
            }
            #endregion

            #region Gather Grid References and step the recursion process
            // Only multi-value grid steps are searched for column links, and each column whose
            // HasLink is true adds its LinkStepName as a step reference.
            if (Step.InputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
            {
                DotNet.AppRuntime.GridDefinition GridDef = Step.Attributes.GridDefinition;
                if (GridDef != null)
                {
                    for (int i = 0; i < GridDef.Count; i++)
                    {

                        if (GridDef[i].HasLink())
                            SR.AddStep(GridDef[i].LinkStepName);
                    }
                }
            }
            
            // The step's own workflow collection is scanned last and merged in, so the functions
            // and references used by that workflow count toward the step's totals.
            SR.AddReferences(AuthoringUtility.GetReferences(Step.LibraryWorkflow, WorkflowEngine));
            #endregion

            return SR;
        }


        /// <summary>
        /// Gets the references used by the specified library workflow collection.
        /// </summary>
        /// <param name="WorkflowCollection">The library workflow collection to parse for references.</param>
        public static TaskReferences GetReferences(LibraryWorkflowCollection WorkflowCollection, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            // References from every active workflow entry in the collection accumulate in one
            // TaskReferences for the collection's parent task.
            TaskReferences TR = new TaskReferences(WorkflowCollection.ParentTask);
            
            int Count = WorkflowCollection.Count;
            LibraryWorkflow Workflow = null;
            for (int i = 0; i < Count; i++)
            {
                Workflow = WorkflowCollection[i];

                // Deleted or disabled entries contribute nothing, and they are not recorded as
                // used either.
                if (!Workflow.IsDeleted && !Workflow.Disabled)
                {
                    // A function ID that the engine doesn't know stops the whole scan with an
                    // exception. Two retired IDs get their own messages and any other ID gets the
                    // generic one. Because GenerateDocumentation reaches this method through
                    // GetReferences(LibraryTask), one unknown function makes documentation
                    // generation fail.
                    if (!WorkflowEngine.HasFunctionID(Workflow.FunctionID))
                    {
                        if (Workflow.FunctionID == "{E58F4C64-758F-4952-AF87-FD43B5DDD2CA}")
                            throw new Exception("This app uses the View Enterprise Data function (Function ID {E58F4C64-758F-4952-AF87-FD43B5DDD2CA}) which was replaced in version 4.2 of TelleRa with the introduction of the multi-value grid step.  This workflow was deprecated starting with 5.0 and has been offically removed in the 6 series.  Please open the app and replace references to this workflow with functionality using the current feature set available.");
                        if (Workflow.FunctionID == "{EF013B99-682B-4a7d-A0D8-D840A0D67E8A}")
                            throw new Exception("This app uses the Pick Enterprise Data From Tree function (Function ID {EF013B99-682B-4a7d-A0D8-D840A0D67E8A}) which was deprecated starting with 5.0.  Please open the app and replace references to this workflow with functionality in the current feature set.");
                        throw new Exception("This app requires workflow functions that are not available on this system.  Missing workflow function " + Workflow.FunctionID + ".  Please open the app and remove references to this function or install these functions on your system.");
                    }
                    else
                    {
                        // Functions that don't implement MFFunctionReferences are still recorded
                        // as used below; they simply add no step, table or column references.
                        if (WorkflowEngine[Workflow.FunctionID] is DotNet.Workflow.MFFunctionReferences)
                        {
                            ((TelleRa.DotNet.Workflow.MFFunctionReferences)WorkflowEngine[Workflow.FunctionID]).GetReferences(Workflow, TR);
                        }
                    }

                    // Recorded for every active entry. DocumentWorkflowReferences later turns
                    // these records into its usage counts.
                    TR.AddWorkflowUsed(Workflow);
                }
            }

            return TR;
        }


        /// <summary>
        /// Gets the references used by the specified library workflow.
        /// </summary>
        /// <param name="Workflow">The library workflow to parse for references.</param>
        public static TaskReferences GetReferences(LibraryWorkflow Workflow, TelleRa.DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            TaskReferences TR = new TaskReferences(Workflow.ParentTask);

            // This single-workflow overload applies the same deleted and disabled filter. It
            // returns an empty result for such entries, and it skips the unknown-function check
            // made by the collection overload.
            if (Workflow.IsDeleted || Workflow.Disabled)
                return TR;

            if (WorkflowEngine[Workflow.FunctionID] is DotNet.Workflow.MFFunctionReferences)
            {
                ((TelleRa.DotNet.Workflow.MFFunctionReferences)WorkflowEngine[Workflow.FunctionID]).GetReferences(Workflow, TR);
            }
           
            TR.AddWorkflowUsed(Workflow);

            return TR;
        }


        /// <summary>
        /// Builds the documentation page as one HTML string. The order is: embedded stylesheet, app
        /// header and attributes, app-level workflow, app references, every non-deleted step, then
        /// summaries of objects, workflow functions and other apps, the notes converted from RTF,
        /// and the screen-layout thumbnails. It queries the database for the author name and for
        /// object metadata. GetReferences throws when an enabled workflow uses a function the
        /// engine lacks.
        /// </summary>
        public static string GenerateDocumentation(LibraryTask Task, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            LibraryTask MyTask = Task;
            StringBuilder SB = new StringBuilder();
            SB.AppendLine(@"<HTML>");
            SB.AppendLine(@"<TITLE>TelleRa App Documentation for """ + MyTask.Name + @"""</TITLE>");
            SB.AppendLine(@"<style>");

            // The body rule sets arial at 8.25pt. GetStyle leaves exactly these two values out of
            // inline styles, so they are inherited from this rule.
            SB.AppendLine(@"body{background-color:white;color:black;font-family:arial;font-size:8.25pt;font-weight:normal;}");
            SB.AppendLine(@".ts{font-family:arial;font-size:8.25pt;border-style:none;padding:0;border-width:0;border-collapse:collapse;}"); // Generic table - no color.
            SB.AppendLine(@"table.ts td{padding:0px;border:0px;}");
            SB.AppendLine(@".hdr{font-family:arial;font-size:14pt;background-color:black;color:white;font-weight:bold;}");
            SB.AppendLine(@".sth{font-family:arial;font-size:8.25pt;background-color:lightgrey;color:black;font-weight:bold;padding:3px;}");
            SB.AppendLine(@".st{font-family:arial;font-size:8.25pt;background-color:whitesmoke;color:black;padding:0;border-width:0;border-collapse:collapse;}"); // Step Table
            SB.AppendLine(@"table.sth{padding:1px;border:0px;}");
            SB.AppendLine(@"table.st td{padding:0px;border:0px;}");
            SB.AppendLine(@".wfh{font-family:arial;font-size:8.25pt;background-color:687EAB;color:white;font-weight:bold;padding:3px;}");
            SB.AppendLine(@".wf{font-family:arial;font-size:8.25pt;background-color:E5EBFA;color:black;padding:0;border-width:0;border-collapse:collapse;}"); // Workflow table
            SB.AppendLine(@"table.wf td{padding:0px;border:0px;vertical-align:top}");
            SB.AppendLine(@".ldh{font-family:arial;font-size:8.25pt;background-color:AF9DC2;color:black;font-weight:bold;padding:2px;}");
            SB.AppendLine(@".ld{font-family:arial;font-size:8.25pt;background-color:E1D8E7;color:black;padding:0;border-width:0;border-collapse:collapse;}"); // List Table
            SB.AppendLine(@"table.ld td{padding:0px;border:0px}");
            SB.AppendLine(@".gdh{font-family:arial;font-size:8.25pt;background-color:pink;color:black;font-weight:bold;padding:2px;}");
            SB.AppendLine(@".gd{font-family:arial;font-size:8.25pt;background-color:mistyrose;color:black;padding:0;border-width:0;border-collapse:collapse;}"); // Grid Table
            SB.AppendLine(@"table.gd td{padding:0px;border:0px}");
            SB.AppendLine(@".refh{font-family:arial;font-size:8.25pt;background-color:goldenrod;color:black;font-weight:bold;padding:2px;}");
            SB.AppendLine(@".reft{font-family:arial;font-size:8.25pt;background-color:khaki;color:black;}");
            SB.AppendLine(@".ref{font-family:arial;font-size:8.25pt;background-color:lightgoldenrodyellow;color:black;padding:0;border-width:0;border-collapse:collapse;}"); // References Table
            SB.AppendLine(@"table.ref td{padding:0px;border:0px;vertical-align:top}");
            SB.AppendLine(@".stb{color:blue;text-decoration:none;font-weight:bold;}"); //Clickable step text, bold version
            SB.AppendLine(@".stp{color:blue;text-decoration:none;}"); //Clickable step text, plain (non-bold)
            SB.AppendLine(@"</style>");
            SB.AppendLine(@"<BODY>");


            #region General page and app information
            List<string[]> Data = new List<string[]>();
            // The app header row carries an anchor in the same "STEP:" namespace that DocumentStep
            // uses for step anchors, so one anchor scheme covers both the app and its steps.
            Data.Add(new string[] { @"<a name=""STEP:{{{TASK}}}"">" + MyTask.Name + @"</a>", "Version " + MyTask.TaskVersionNumber.ToString() });

            SB.AppendLine(MakeTable(@"hdr", Data, new int[] { 50, 50 }, new string[] { null, @"right" }, @"cellpadding=2"));
            Data = new List<string[]>();

            TelleRa.DotNet.Database.MFDBValues Values = new TelleRa.DotNet.Database.MFDBValues();
            Values.AddInt64(MyTask.AuthorID);
            // The author name comes from a parameterized query on MF_USER, with the author ID
            // bound to the "?" placeholder through MFDBValues. The single value returned is turned
            // into text with ToString.
            Data.Add(new string[] { "<B>Author:</B>", MyTask.DBConnection.ExecuteSingleValue("SELECT NAME FROM MF_USER WHERE ID=?", Values, true).ToString() });
            Data.Add(new string[] { "<B>Description:</B>", MyTask.Description });
            Data.Add(new string[] { "<B>Shared:</B>", MyTask.Published ? "Yes" : "No" });
            // A null or empty step attribute leaves the cell empty. Otherwise the text links to
            // that step's anchor through MakeStep.
            Data.Add(new string[] { "<B>Sync Message:</B>", MyTask.Attributes.SyncMessageStep == null || MyTask.Attributes.SyncMessageStep.Length == 0 ? "" : "Put into step " + MakeStep(MyTask.Attributes.SyncMessageStep, true) });
            Data.Add(new string[] { "<B>Sync Status:</B>", MyTask.Attributes.SyncStatusStep == null || MyTask.Attributes.SyncStatusStep.Length == 0 ? "" : "Put into step " + MakeStep(MyTask.Attributes.SyncStatusStep, true) });
            Data.Add(new string[] { "<B>Workflow Errors:</B>", MyTask.Attributes.ErrorStep == null || MyTask.Attributes.ErrorStep.Length == 0 ? "" : "Put into step " + MakeStep(MyTask.Attributes.ErrorStep, true) });
            if (Task.Attributes.TimerStep != null && Task.Attributes.TimerStep.Length > 0)
            {
                // Example: TimerStep "Refresh" with TimerIntervalSeconds 30 gives "Execute
                // function <link>Refresh</link> every 30 seconds". An interval of exactly 1 uses
                // the singular "second".
                Data.Add(new string[] { "<B>Timer Step:</B>", "Execute function " + MakeStep(MyTask.Attributes.TimerStep, true) + " every " + MyTask.Attributes.TimerIntervalSeconds + (MyTask.Attributes.TimerIntervalSeconds == 1 ? " second" : " seconds") });
            }
            if (Task.Attributes.MessageStep != null && Task.Attributes.MessageStep.Length > 0)
            {
                Data.Add(new string[] { "<B>Message Step:</B>", "Put new incoming messages into step " + MakeStep(MyTask.Attributes.MessageStep, true) });
            }

            Data.Add(new string[] { "<B>Password Protected:</B>", MyTask.IsPasswordProtected ? "Yes" : "No" });
            // CountNonDeleted matches the step list further down, which also leaves deleted steps
            // out.
            Data.Add(new string[] { "<B>Total Steps:</B>", MyTask.LibrarySteps.CountNonDeleted.ToString() });
            SB.AppendLine(MakeTable(null, Data, new int[] { 20, 0 }, null, null));
            #endregion

            // Each event section is written only when it has workflow lines. DocumentWorkflow
            // would return "" for an empty list anyway, but this check also leaves out the leading
            // <BR>.
            if (MyTask.Workflow.GetInExecuteOrder(TelleRa.DotNet.Workflow.WorkflowEventType.TaskStart).Count > 0)
            {
                SB.AppendLine(@"<BR>" + DocumentWorkflow(MyTask.Workflow, TelleRa.DotNet.Workflow.WorkflowEventType.TaskStart, WorkflowEngine));
            }
            if (MyTask.Workflow.GetInExecuteOrder(TelleRa.DotNet.Workflow.WorkflowEventType.ServerWorkflow).Count > 0)
            {
                SB.AppendLine(@"<BR>" + DocumentWorkflow(MyTask.Workflow, TelleRa.DotNet.Workflow.WorkflowEventType.ServerWorkflow, WorkflowEngine));
            }

            // One reference scan serves the app reference block, every step's reference block and
            // the three summaries below. It is disposed only after the external-app section, its
            // last use.
            TaskReferences TR = GetReferences(MyTask, WorkflowEngine);

            if (TR.HasReferences)
            {
                SB.AppendLine(MakeDIV(@"refh", @"<B>References:</B>", null));
                // App-level references are stored under TaskReferences.TaskReference. The second
                // argument lists the steps that refer back to that app entry.
                SB.AppendLine(DocumentExternalReferences(TR.GetReferences(TaskReferences.TaskReference), TR.GetReferencesToStep(TaskReferences.TaskReference), false, Task.DBConnection));
            }
            SB.AppendLine(@"<BR>");
            SB.AppendLine(MakeHeader(@"Steps"));
            // Steps appear in collection order. Label steps render as a single coloured DIV in
            // DocumentStep and get no extra <BR>, unlike the other step blocks.
            for (int i = 0; i < MyTask.LibrarySteps.Count; i++)
            {
                if (!MyTask.LibrarySteps[i].IsDeleted)
                {
                    SB.AppendLine(DocumentStep(MyTask.LibrarySteps[i], TR, WorkflowEngine));
                    if (MyTask.LibrarySteps[i].InputType != TelleRa.AppRuntime.ResultType.Label)
                        SB.AppendLine(@"<BR>");
                }
            }
            SB.AppendLine(@"<BR>" + MakeHeader(@"Object Reference Summary"));
            // With JustObjects set to true, every referenced table is listed with its columns and
            // the steps that use it, and the step lists are left out.
            SB.AppendLine(DocumentExternalReferences(TR, null, true, Task.DBConnection));


            SB.AppendLine(@"<BR>" + MakeHeader(@"Workflow References Summary"));
            SB.AppendLine(DocumentWorkflowReferences(TR, WorkflowEngine));

            SB.AppendLine(@"<BR>" + MakeHeader(@"External App References"));
            List<string> TasksReferenced = TR.GetTasksReferenced();
            string s = "";
            // App names are joined with ", " and the trailing separator is trimmed. Example:
            // ["Orders", "Stock"] gives "Orders, Stock". When no app is referenced, the fallback
            // text is shown instead.
            foreach (string t in TasksReferenced) { s += t + ", "; }
            if (s.Length == 0) { s = @"(No other apps referenced)"; }
            SB.AppendLine(MakeDIV(@"ref", s.TrimEnd(", ".ToCharArray()), null));
            TR.Dispose();
            TR = null;

            SB.Append(@"<BR>" + MakeHeader(@"App Notes"));
            // The task notes are stored as RTF, and RTFtoHTML turns them into styled spans.
            SB.Append(RTFtoHTML.Convert(MyTask.Notes));

            SB.Append(@"<BR>" + MakeHeader(@"Screen Designs"));
            // A null ScreenLayout has no stored designs to draw, so only the "(System generated
            // screens)" text is written.
            if (MyTask.ScreenLayout == null)
            {
                SB.Append("(System generated screens)");
            }
            else
            {
                // The layouts are deserialized from the task's stored bytes. Each one gets a
                // heading block followed by a thumbnail for every view it shows.
                TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection Layouts = TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection.LoadFromBytes(MyTask.ScreenLayout);
                for (uint i = 0; i < Layouts.Count; i++)
                {
					SB.AppendLine(DocumentScreenLayout(Layouts[i], MyTask));
                }
            }


            SB.AppendLine(@"</BODY>");
            SB.AppendLine(@"</HTML>");
            return SB.ToString();

        }


        #region Documentation generation
        /// <summary>
        /// Renders one step block. Label steps return early as a coloured band. Other steps get a
        /// header row with the step anchor and type, a property table, the list and grid
        /// definitions when present, the workflow for the events that apply to the step's input
        /// type, and a reference block; an empty DIV with a grey bottom border closes the block.
        /// </summary>
        private static string DocumentStep(LibraryStep Step, TaskReferences TaskReferences, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            string ReturnString = "";

            if (Step.InputType == TelleRa.AppRuntime.ResultType.Label)
            {
                // These defaults apply unless the step sets its own colours; Color.Empty marks a
                // colour that is not set.
                Color BackColor = Color.Honeydew;
                Color TextColor = Color.Green;
                if (Step.Attributes.BackColor != Color.Empty)
                    BackColor = Step.Attributes.BackColor;
                if (Step.Attributes.ForeColor != Color.Empty)
                    TextColor = Step.Attributes.ForeColor;

                // A blank prompt becomes &nbsp; so the DIV keeps its height in the rendered page.
                ReturnString = MakeDIV(@"sth", Step.DefaultPrompt.Trim().Length == 0 ? "&nbsp;" : Step.DefaultPrompt, GetStyle(null, -1, Step.Attributes.FontBold, BackColor, TextColor));
                return ReturnString;
            }

            // EnumDescription supplies the user-facing name of the input type, which is shown
            // right-aligned in the header row.
            string DisplayName = EnumDescription<TelleRa.AppRuntime.ResultType>.GetDisplayName(Step.InputType);

            List<string[]> Data = new List<string[]>();
            Data.Add(new string[] { @"<a name=""STEP:" + Step.StepName + @"""><FONT color=blue><B>" + Step.StepName + @"</B></FONT></a>", "<B>" + DisplayName + "</B>" });
            ReturnString = MakeTable(@"sth", Data, new int[] { 50, 50 }, new string[] { null, @"right" }, null);


            if (Step.InputType != TelleRa.AppRuntime.ResultType.Function && Step.InputType != TelleRa.AppRuntime.ResultType.Function)
            {
                // The tables used to display information generally in this method act as horizontal
                // spacers.  The styles have borders that are set to 0.  This forces printed help and
                // characters to start and stop at similar places to table content.  In this specific
                // table, there are four columns.  Widths are assigned to the first two columns that
                // force the cell entries to word wrap; this forces a vertical space in the printed
                // output and is used to properly align subsequent fields in the above mentioned
                // table-mangled records.
                Data = new List<string[]>();
                Data.Add(new string[] { "<B>Default Prompt:</B>", Step.DefaultPrompt, "<B>Default Value:</B>", Step.Attributes.DefaultValue == null ? "" : Step.Attributes.DefaultValue.ToString() });
                Data.Add(new string[] { "<B>Minimum:</B>", Step.Attributes.MinimumValue == null ? "" : Step.Attributes.MinimumValue.ToString(), "", "" });
                Data.Add(new string[] { "<B>Maximum:</B>", Step.Attributes.MaximumValue == null ? "" : Step.Attributes.MaximumValue.ToString(), "<B>Sync Results:</B>", EnumDescription<TelleRa.AppRuntime.ResultSyncTypes>.GetDisplayName(Step.SyncType) });
                Data.Add(new string[] { "<B>Default Input Mechanism:</B>", EnumDescription<TelleRa.AppRuntime.ResultInputMechanism>.GetDisplayName(Step.InputMechanism), "<B>Format:</B>", Step.Attributes.Format });
                ReturnString += MakeTable(@"st", Data, new int[] { 25, 35, 15, 0 }, null, null);
            }

            // A ListDefinition alone is not enough: ListRequired must also report that the step
            // uses a list before the list section is written.
            if (Step.Attributes.ListDefinition != null && Step.ListRequired())
            {
                ReturnString += MakeDIV(@"ldh", "List Definition:", null);
                DotNet.Database.ListDefinition List = Step.Attributes.ListDefinition;
                ReturnString += MakeDIV(@"ld", "<B>" + EnumDescription<TelleRa.Database.ListType>.GetDisplayName(List.ListType) + "</B>", null);

                // Static lists print a header row and then every display-name and database-value
                // pair in list order.
                if (List.ListType == TelleRa.Database.ListType.Static)
                {
                    Data = new List<string[]>();
                    Data.Add(new string[] { "<B>Display Name</B>", "<B>Database Value</B>" });
                    for (int i = 0; i < List.Count; i++)
                    {
                        Data.Add(new string[] { List.GetDisplayName(i), List.GetDatabaseValue(i) });
                    }
                    ReturnString += MakeTable(@"ld", Data, new int[] { 20, 0 }, null, null);
                }
                else if (List.ListType == TelleRa.Database.ListType.Dynamic)
                {
                    // Table and column display names come from database object metadata through
                    // GetObjectInfo, so this section needs a working connection on the owning
                    // task.
                    DotNet.Database.ObjectInfo TableInfo = Step.Parent.Parent.DBConnection.GetObjectInfo(List.TableName, true);

                    string FilterText = "Generate from " + TableInfo.DisplayName + " (" + List.TableName + ") object.<BR>Display data from \"" + TableInfo[List.DisplayNameColumn].DisplayName + "\" (" + List.DisplayNameColumn + ") column, return data from \"" + TableInfo[List.DatabaseValueColumn].DisplayName + "\" (" + List.DatabaseValueColumn + ") column.";

                    if (List.FilterCount > 0)
                    {
                        FilterText += @"<BR><B>Filter by:</B><BR>";

                        for (int i = 0; i < List.FilterCount; i++)
                        {
                            // Each filter prints "column matches value". A value that IsStep
                            // recognizes is converted to its step name and shown as a bold link,
                            // so a filter on STATUS whose value refers to step Pick prints "STATUS
                            // matches" followed by a link to Pick.
                            FilterText += List.GetFilterColumn(i) + " matches " + (DotNet.Utility.IsStep(List.GetFilterValue(i)) ? MakeStep(DotNet.Utility.ConvertStepName(List.GetFilterValue(i)), true) : List.GetFilterValue(i)) + @"<BR>";
                        }
                        // The loop always ends with the literal "<BR>" tag, and only that tag is
                        // removed, so the last filter value stays whole.
                        FilterText = FilterText.Substring(0, FilterText.Length - "<BR>".Length);
                    }
                    ReturnString += MakeDIV(@"ld", FilterText, null);
                }
                else if (List.ListType == TelleRa.Database.ListType.CustomQuery)
                {
                    // Tags in the custom SQL are replaced with non-bold step links, so the query
                    // is shown with its step parameters clickable.
                    string SQL = List.SQL;
                    string[] StepListRefs = DotNet.Utility.GetStepReferences(SQL);
                    foreach (string StepListRef in StepListRefs)
                    {
                        SQL = SQL.Replace("{S:" + StepListRef + "}", MakeStep(StepListRef, false));
                    }
                    ReturnString += MakeDIV(@"ld", SQL, null);
                }
                else if (List.ListType == TelleRa.Database.ListType.Grid)
                {
                    // The source grid step is shown as a bold link. Filters follow in the same
                    // "column matches value" form that is used for dynamic lists.
                    string FilterText = "Populates from Grid Step: " + MakeStep(List.GridStepName, true);
                    if (List.FilterCount > 0)
                    {
                        FilterText += @"<B>Filter by:</B><BR>";

                        for (int i = 0; i < List.FilterCount; i++)
                        {
                            FilterText += List.GetFilterColumn(i) + " matches " + (DotNet.Utility.IsStep(List.GetFilterValue(i)) ? MakeStep(DotNet.Utility.ConvertStepName(List.GetFilterValue(i)), true) : List.GetFilterValue(i)) + @"<BR>";
                        }
                        FilterText = FilterText.Substring(0, FilterText.Length - "<BR>".Length);
                    }
                    ReturnString += MakeDIV(@"ld", FilterText, null);
                }
            }

            if (Step.Attributes.GridDefinition != null)
            {
                // Document the grid definition for the step.
                ReturnString += MakeDIV(@"gdh", "Grid Definition:", null);
                // One row per grid column gives its name, data type, input mechanism and linked
                // step. A width of 0 everywhere leaves all four column widths to the browser.
                Data = new List<string[]>();
                Data.Add(new string[] { "<B>Column Name" + "</B>", "<B>Input Type" + "</B>", "<B>Input Mechanism" + "</B>", "<B>List or Function Step Name" + "</B>" });
                DotNet.AppRuntime.GridDefinition GridDef = Step.Attributes.GridDefinition;
                for (int i = 0; i < GridDef.Count; i++)
                {
                    Data.Add(new string[] { "<B>" + GridDef[i].ColumnName + "</B>",
                            EnumDescription<TelleRa.AppRuntime.ResultType>.GetDisplayName(GridDef[i].DataType),
                            EnumDescription<TelleRa.AppRuntime.ResultInputMechanism>.GetDisplayName(GridDef[i].InputMechanism),
                            GridDef[i].LinkStepName });
                }
                ReturnString += MakeTable(@"gd", Data, new int[] { 0, 0, 0, 0 }, null, null);
            }

            // Now document workflow
            if (Step.InputType == TelleRa.AppRuntime.ResultType.Function)
            {
                ReturnString += DocumentWorkflow(Step.LibraryWorkflow, TelleRa.DotNet.Workflow.WorkflowEventType.AfterStepValueChange, WorkflowEngine);
            }
            else if (Step.InputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
            {
                ReturnString += DocumentWorkflow(Step.LibraryWorkflow, TelleRa.DotNet.Workflow.WorkflowEventType.GridRowChange, WorkflowEngine);
                ReturnString += DocumentWorkflow(Step.LibraryWorkflow, TelleRa.DotNet.Workflow.WorkflowEventType.GridCellEdited, WorkflowEngine);
            }
            else
            {
                ReturnString += DocumentWorkflow(Step.LibraryWorkflow, TelleRa.DotNet.Workflow.WorkflowEventType.BeforeStepValueChanged, WorkflowEngine);
                ReturnString += DocumentWorkflow(Step.LibraryWorkflow, TelleRa.DotNet.Workflow.WorkflowEventType.AfterStepValueChange, WorkflowEngine);
            }

            // Document references to other steps and objects
            TaskReferences SR = TaskReferences.GetReferences(Step.StepName);
            List<string> StepsWithReferences = TaskReferences.GetReferencesToStep(Step.StepName);
            if ((SR != null && SR.HasReferences) || StepsWithReferences.Count > 0)
            {
                ReturnString += MakeDIV(@"refh", "<B>References:</B>", null);
                ReturnString += DocumentExternalReferences(SR, StepsWithReferences, false, Step.Parent.Parent.DBConnection);
            }

            ReturnString += MakeDIV(@"st", "", "border-bottom:lightgrey 2px solid");

            return ReturnString;

        }

        /// <summary>
        /// Lists the collection's workflow for one event as a numbered table in execution order,
        /// under a header with the event's display name. Returns "" when the event has no workflow
        /// lines.
        /// </summary>
        private static string DocumentWorkflow(LibraryWorkflowCollection WorkflowCollection, TelleRa.DotNet.Workflow.WorkflowEventType EventType, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            List<LibraryWorkflow> WorkflowList = WorkflowCollection.GetInExecuteOrder(EventType);
            if (WorkflowList.Count == 0)
                return "";

            string Name = EnumDescription<TelleRa.DotNet.Workflow.WorkflowEventType>.GetDisplayName(EventType);

            // For a function step the event name is replaced with the button wording, matching the
            // title used by ShowWorkflowConfigImage.
            if (WorkflowCollection.Parent is LibraryStep && ((LibraryStep)WorkflowCollection.Parent).InputType == TelleRa.AppRuntime.ResultType.Function)
                Name = "Function Button Workflow";
           
            string ReturnString = MakeDIV(@"wfh", Name, null);

            List<string[]> Data = new List<string[]>();
            int LineNumber = 1;
            int PreIndent = 0;
            // Line numbers count from 1 in execution order, so they match the "Line n" titles
            // shown by ShowWorkflowConfigImage.
            foreach (LibraryWorkflow w in WorkflowList)
            {
                DotNet.Workflow.MFFunctionInterface WorkflowBase = (DotNet.Workflow.MFFunctionInterface)WorkflowEngine[w.FunctionID];
                string[] Line = new string[3];
                string Number = LineNumber.ToString();
                string Description = WorkflowBase.DisplayName;
                string Options = WorkflowBase.GetConfigSummary(w);
                // The config summary is HTML-escaped first. Step tags survive the escaping because
                // braces and colons are untouched, and they are then swapped for link markup,
                // which must not be escaped.
                Options = ToHTML(Options, false);
                string[] StepRefs = DotNet.Utility.GetStepReferences(Options);
                foreach (string s in StepRefs)
                {
                    // An empty reference name is written "{S:}", and MakeStep turns it into the
                    // grey "(Step reference deleted)" text. Other names are rebuilt with
                    // Utility.MakeStepName so that they match the tag text inside Options.
                    string Messy = s.Length == 0 ? "{S:}" : DotNet.Utility.MakeStepName(s);
                    Options = Options.Replace(Messy, MakeStep(s, false));
                }

                // Functions that implement MFFunctionUsabilityInterface adjust the indent level
                // twice: here, before their own line is drawn, and again after it. This lets a
                // line shift itself as well as the lines that follow it. Other functions leave the
                // level unchanged.
                if (WorkflowBase is DotNet.Workflow.MFFunctionUsabilityInterface)
                    PreIndent = ((TelleRa.DotNet.Workflow.MFFunctionUsabilityInterface)WorkflowBase).ChangePreIndentLevel(PreIndent);

                // Each indent level becomes three &nbsp; entities. Example: level 2 pads "XX", and
                // the replacement puts six non-breaking spaces in front of the options text.
                if (PreIndent > 0)
                    Options = @"".PadLeft(PreIndent, 'X').Replace(@"X", @"&nbsp;&nbsp;&nbsp;") + Options;

                // The authoring Disabled flag takes precedence over any usability style. The row
                // is greyed out and its description ends with "(Disabled)".
                if (w.AuthoringAttributes != null && w.AuthoringAttributes.Disabled)
                {
                    string StyleDisabled = GetStyle(null, -1, false, Color.Gainsboro, Color.DarkGray);
                    Number = MakeDIV(null, Number, StyleDisabled);
                    Description = MakeDIV(null, Description + " (Disabled)", StyleDisabled);
                    Options = MakeDIV(null, Options, StyleDisabled);
                }
                else if (WorkflowBase is DotNet.Workflow.MFFunctionUsabilityInterface)
                {
                    DotNet.Workflow.MFFunctionUsabilityInterface UsabilityInterface = (DotNet.Workflow.MFFunctionUsabilityInterface)WorkflowBase;
                    DotNet.Workflow.UsabilityStyle Style = UsabilityInterface.GetStyle(w);

                    // A null UsabilityStyle falls back to black text on white without bold.
                    string StyleDefault = GetStyle(null, -1, Style != null && Style.Bold, Style == null ? Color.White : Style.BackgroundColor, Style == null ? Color.Black : Style.TextColor);
                    Number = MakeDIV(null, Number, StyleDefault);
                    Description = MakeDIV(null, Description, StyleDefault);
                    Options = MakeDIV(null, Options, StyleDefault);
                }


                Line[0] = Number;
                Line[1] = Description;
                Line[2] = Options;

                if (WorkflowBase is DotNet.Workflow.MFFunctionUsabilityInterface)
                    PreIndent = ((TelleRa.DotNet.Workflow.MFFunctionUsabilityInterface)WorkflowBase).ChangePostIndentLevel(PreIndent);


                Data.Add(Line);
                LineNumber++;
            }
            // The column widths are 3% for the number, 20% for the function name, and automatic
            // for the options.
            return ReturnString + MakeTable(@"wf", Data, new int[] { 3, 20, 0 }, null, null);
        }

        /// <summary>
        /// Writes a reference block. With JustObjects false, each table gets a one-line list of its
        /// referenced columns, followed by the steps referenced and the steps in ReferencesTo that
        /// refer back. With JustObjects true, each table gets its description, a column table and
        /// the steps using it, and no step lists are written. Returns a "(No objects referenced)"
        /// DIV when nothing was written.
        /// </summary>
        private static string DocumentExternalReferences(TaskReferences References, List<string> ReferencesTo, bool JustObjects, DotNet.Database.DBConnection DBConnection)
        {
            string ReturnString = "";

            if (References != null && References.HasReferences)
            {
                List<string> ReferenceTables = References.GetObjectsReferenced();
                foreach (string TableName in ReferenceTables)
                {
                    List<string> Columns = References.GetColumnsReferenced(TableName);
                    DotNet.Database.ObjectInfo TableInfo = DBConnection.GetObjectInfo(TableName, true);

                    // Example: table ORDERS with display name Orders and two referenced columns
                    // gives "Object <B>Orders</B> (ORDERS) : 2 columns referenced". In summary
                    // mode the "Object " prefix is dropped, and a non-blank description follows on
                    // a new line.
                    ReturnString += MakeDIV(@"reft", (JustObjects ? "" : "Object ") + "<B>" + TableInfo.DisplayName + "</B> (" + TableInfo.ObjectName + ") : " + Columns.Count + " column" + (Columns.Count == 1 ? "" : "s") + " referenced" + ((JustObjects && TableInfo.Description != null && TableInfo.Description.Trim().Length > 0) ? @"<BR>" + TableInfo.Description.Trim() : ""), null);
                    if (JustObjects)
                    {
                        List<string[]> Data = new List<string[]>();
                        Data.Add(new string[] { "<B>Display Name</B>", "<B>Column Name</B>", "<B>Database Type</B>" });
                        foreach (string ColumnName in Columns)
                        {
                            DotNet.Database.ColumnInfo ColumnInfo = TableInfo[ColumnName];
                            // String columns add their size in parentheses after the type name;
                            // other types show only the type name.
                            Data.Add(new string[] { ColumnInfo.DisplayName, ColumnInfo.ColumnName, EnumDescription<TelleRa.DotNet.Database.ColumnDataType>.GetDisplayName(ColumnInfo.DataType) + (ColumnInfo.DataType == DotNet.Database.ColumnDataType.MF_String ? " (" + ColumnInfo.DataSize + ")" : "") });
                        }
                        ReturnString += MakeTable(@"ref", Data, new int[] { 20, 20, 0 }, null, null);

                        // Document references to this table
                        List<string> StepsWithReferences = References.GetReferencesToObject(TableName);
                        if (StepsWithReferences.Count > 0)
                        {
                            ReturnString += MakeDIV(@"reft", "Referenced by " + StepsWithReferences.Count + " step" + (StepsWithReferences.Count == 1 ? "" : "s") + ":", null);
                            string tmp = "";
                            foreach (string s in StepsWithReferences)
                            {
                                tmp += MakeStep(s, true) + ", ";
                            }
                            tmp = tmp.TrimEnd(", ".ToCharArray());
                            ReturnString += MakeDIV(@"ref", tmp, null);
                        }

                        ReturnString += @"<BR>";

                    }
                    else
                    {
                        string tmp = "";
                        foreach (string ColumnName in Columns)
                        {
                            tmp += @"<B>" + TableInfo[ColumnName].DisplayName + @"</B> (" + TableInfo[ColumnName].ColumnName + @"), ";
                        }
                        if (tmp.Length > 0)
                            tmp = tmp.TrimEnd(", ".ToCharArray());
                        ReturnString += MakeDIV(@"ref", tmp, null);
                    }
                }

            }

            // Step lists appear only in per-step and app blocks; the summary mode relies on the
            // per-table "Referenced by" lines above instead.
            if (!JustObjects)
            {
                if (References != null)
                {
                    List<string> StepsReferenced = References.GetStepsReferenced();

                    if (StepsReferenced.Count > 0)
                    {
                        ReturnString += MakeDIV(@"reft", StepsReferenced.Count.ToString() + " step" + (StepsReferenced.Count == 1 ? "" : "s") + " referenced:", null);
                        string tmp = "";
                        foreach (string s in StepsReferenced)
                        {
                            tmp += MakeStep(s, true) + ", ";
                        }
                        tmp = tmp.TrimEnd(", ".ToCharArray());
                        ReturnString += MakeDIV(@"ref", tmp, null);

                    }
                }

                if (ReferencesTo != null && ReferencesTo.Count > 0)
                {
                    ReturnString += MakeDIV(@"reft", "Referenced by " + ReferencesTo.Count + " step" + (ReferencesTo.Count == 1 ? "" : "s") + ":", null);
                    string tmp = "";
                    foreach (string s in ReferencesTo)
                    {
                        tmp += MakeStep(s, true) + ", ";
                    }
                    tmp = tmp.TrimEnd(", ".ToCharArray());
                    ReturnString += MakeDIV(@"ref", tmp, null);

                }
            }


            if (ReturnString.Length == 0)
                ReturnString = MakeDIV(@"ref", "(No objects referenced)", null);
            return ReturnString;
        }

        /// <summary>
        /// Builds the workflow function summary table. It has one row per function returned by
        /// GetWorkflowsUsed, with the total use count and each step, or the app, that uses the
        /// function together with that step's own count.
        /// </summary>
        private static string DocumentWorkflowReferences(TaskReferences References, DotNet.Workflow.WorkflowDesignTimeEngine WorkflowEngine)
        {
            string Buffer = ""; // This is a returnstring

            List<string> WorkflowReferenced = References.GetWorkflowsUsed();

            List<string[]> Data = new List<string[]>();
            Data.Add(new string[] { "<B>Function Name" + "</B>", "<B>Usage Count" + "</B>", "<B>Steps Using Function" + "</B>" });

            foreach (string s in WorkflowReferenced)
            {
                DotNet.Workflow.MFFunctionInterface WorkflowBase = WorkflowEngine[s];
                // A null step with AnyEvent yields the total count across all steps, as the
                // "Used N times" column shows. The event argument is the same in both calls.
                int count = References.GetWorkflowUseCount(s, null, DotNet.Workflow.WorkflowEventType.AnyEvent);
                string stepsUsing = "";
                List<string> StepsUsedAt = References.GetStepsUsedForWorkflow(s);
                foreach (string step in StepsUsedAt)
                {
                    int stepCount = References.GetWorkflowUseCount(s, step, DotNet.Workflow.WorkflowEventType.AnyEvent);
                    // App-level use is stored under TaskReferences.TaskReference and printed as
                    // plain text instead of a link. Example cell: "App Level Workflow (2)<BR>"
                    // followed by a link to Qty with " (1)<BR>".
                    if (step == TaskReferences.TaskReference)
                        stepsUsing += "App Level Workflow (" + stepCount + @")<BR>";
                    else
                        stepsUsing += MakeStep(step, true) + " (" + stepCount + @")<BR>";
                }

                Data.Add(new string[] { WorkflowBase.DisplayName, "Used " + count + " time" + (count == 1 ? "" : "s"), stepsUsing });
            }
            Buffer += MakeTable(@"ref", Data, new int[] { 22, 15, 0 }, null, null);

            return Buffer;
        }

        /// <summary>
        /// Builds an inline CSS string from only those settings that differ from the page defaults.
        /// Color.Empty colours, a null or arial font, and a size that is 0 or less or exactly 8.25
        /// are all left out. Example: GetStyle(null, -1, true, Color.Empty, Color.Red) returns
        /// "color:Red;font-weight:bold".
        /// </summary>
        private static string GetStyle(string FontName, float FontSize, bool Bold, Color BackColor, Color ForeColor)
        {
            string Style = "";
            if (BackColor != Color.Empty)
            {
                Style += "background-color:" + ColorTranslator.ToHtml(BackColor) + ";";
            }
            if (ForeColor != Color.Empty)
            {
                Style += "color:" + ColorTranslator.ToHtml(ForeColor) + ";";
            }
            if (FontName != null && FontName.ToLower() != "arial")
            {
                Style += "font-family:" + FontName + ";";
            }
            if (FontSize > 0 && FontSize != 8.25f)
            {
                Style += "font-size:" + FontSize + "pt;";
            }
            if (Bold)
            {
                Style += "font-weight:bold;";
            }

            // The trailing semicolon is trimmed so that the result can go straight into a style
            // attribute. A call with every setting at its default returns "".
            return Style.TrimEnd(";".ToCharArray());
        }

        private static string MakeHeader(string Text)
        {
            return MakeDIV("hdr", Text, "padding:2px");
        }

        /// <summary>
        /// Class is written unquoted, and CRLF pairs in Text become &lt;BR&gt;. Example:
        /// MakeDIV("ref", "a\r\nb", null) returns "&lt;DIV class=ref&gt;a&lt;BR&gt;b&lt;/DIV&gt;".
        /// Text is inserted without escaping, so callers pass HTML rather than plain text.
        /// </summary>
        private static string MakeDIV(string Class, string Text, string Style)
        {
            return "<DIV " +
                (Class == null ? "" : "class=" + Class) +
                (Style == null ? "" : " style=\"" + Style + "\"") + ">" +
                Text.Replace("\r\n", "<BR>") +
                "</DIV>";
        }

        /// <summary>
        /// Links to the "#STEP:" anchors written by DocumentStep. Example: MakeStep("Qty", true)
        /// gives &lt;a class=stb href="#STEP:Qty"&gt;Qty&lt;/a&gt;. The app's reference name is
        /// displayed as "App", and "" yields grey text with no link.
        /// </summary>
        private static string MakeStep(string StepName, bool Bold)
        {
            if (StepName.Length == 0)
                return "<span style=\"color:gray\">(Step reference deleted)</span>";
            return "<a class=" + (Bold ? "stb" : "stp") + " href=\"#STEP:" + StepName + "\">" + (StepName == TaskReferences.TaskReference ? "App" : StepName) + "</a>";
        }

        /// <summary>
        /// Each row array supplies one cell per entry. PercentWidths and Alignments, when given,
        /// are read by cell index, so they must be at least as long as the widest row. A width
        /// outside 1 to 100 adds no width attribute. Example: widths {20, 0} give the first cell
        /// width=20% and leave the second to the browser. A null Class falls back to the borderless
        /// "ts" table class.
        /// </summary>
        private static string MakeTable(string Class, List<string[]> Data, int[] PercentWidths, string[] Alignments, string Style)
        {
            string ReturnData = "<TABLE width=100% class=" + (Class == null ? "ts" : Class) + (Style == null ? "" : " style=\"" + Style + "\"") + ">";
            foreach (string[] s in Data)
            {
                ReturnData += "<TR>";
                for (int i = 0; i < s.Length; i++)
                {
                    ReturnData += "<TD" +
                        ((PercentWidths != null && PercentWidths[i] > 0 && PercentWidths[i] <= 100) ? " width=" + PercentWidths[i] + "%" : "") +
                        ((Alignments != null && Alignments[i] != null && Alignments[i].Length > 0) ? " align=\"" + Alignments[i] + "\"" : "");
                    if (s[i] != null)
                        ReturnData += ">" + s[i] + "</TD>";
                }
                ReturnData += "</TR>";
            }

            return ReturnData + "</TABLE>";
        }

        /// <summary>
        /// Writes a heading block with the layout's name, target device, target languages and page
        /// count. Then, for each view it shows, it writes a caption and a PNG thumbnail embedded as
        /// a base64 data URI, so the page needs no separate image files.
        /// </summary>
        private static string DocumentScreenLayout(TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout, LibraryTask Task)
        {
            string ReturnString = "<DIV style=\"background-color:whitesmoke;border:1px solid gainsboro;padding:2px\"><SPAN style=\"font-weight:bold;font-size:12pt\">" + Layout.Name + "</SPAN><BR>";
            ReturnString += "Target Device: " + EnumDescription<TelleRa.ScreenDesign.ScreenLayoutType>.GetDisplayName(Layout.TargetDevice) + "<BR>";
            ReturnString += "Target Language(s): " + GetTargetLCIDsDescription(Layout) + "<BR>";
            ReturnString += "Number Of Pages: " + Layout.PageCount + "<BR></DIV>";

            for (uint PageIndex = 0; PageIndex < Layout.PageCount; PageIndex++)
            {
                TelleRa.DotNet.ScreenDesign.MFPage Page = Layout[PageIndex];
                for (uint ViewIndex = 0; ViewIndex < Page.PageViewCount; ViewIndex++)
                {
                    TelleRa.DotNet.ScreenDesign.MFPageView PageView = Page[ViewIndex];
                    // Layouts without multiple views show only their portrait views; layouts that
                    // support multiple views show every view.
                    if (Layout.SupportsMultipleViews || !PageView.IsLandscape)
                    {
                        // PageIndex is zero-based and is shown one-based, so the first page prints
                        // as "Page 1".
                        ReturnString += "Page " + Convert.ToInt32(PageIndex + 1) + ": " + (Page.Name == null ? "(No Name)" : Page.Name) + "<BR>";
                        if (PageView.ViewName.Length == 0)
                            ReturnString += "Default View, ";
                        else
                            ReturnString += "View \"" + PageView.ViewName + "\", ";
                        ReturnString += PageView.IsLandscape ? "Landscape orientation" : "Portrait orientation";

                        // A failed thumbnail writes its error message into the page, and the loop
                        // goes on to the next view, so one bad view does not stop the
                        // documentation.
                        try
                        {
                            using (Bitmap Thumbnail = CreatePageViewThumbnail(PageView, Task))
                            {
                                using (MemoryStream ImageStream = new MemoryStream())
                                {
                                    Thumbnail.Save(ImageStream, ImageFormat.Png);
                                    byte[] ImageBytes = ImageStream.ToArray();
                                    ReturnString += "<div><img src=\"data:image/png;base64," + Convert.ToBase64String(ImageBytes) + "\"></div><BR>";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ReturnString += "Error creating screen page view thumbnail: " + ex.Message + "<BR>";
                        }
                    }
                }
            }

            return ReturnString;
        }

        public static string GetTargetLCIDsDescription(TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout)
        {
            List<uint> TargetLCIDs = Layout.TargetLCIDs;
            // An empty target list means the layout is not limited to particular languages, and it
            // is described as "(Any)".
            if (TargetLCIDs.Count == 0)
                return "(Any)";

            string Result = "";
            foreach (uint LCID in TargetLCIDs)
            {
                Result += LCIDS.GetDisplayName(LCID) + ", ";
            }
            // Entries are joined with ", ", and the last two characters remove the final
            // separator. Example: two LCIDs give "A, B".
            if (Result.Length > 0)
                Result = Result.Substring(0, Result.Length - 2);
            return Result;
        }

        /// <summary>
        /// Escapes &amp;, ", &lt; and &gt; for HTML. The &amp; replacement runs first so that the
        /// entities added afterwards are not escaped again. Example: a&lt;b &amp; "c" becomes
        /// a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;. With ReplaceCRLF set, each CRLF pair becomes
        /// &lt;br&gt;, while a lone LF is left as is. Null returns "".
        /// </summary>
        public static string ToHTML(string Value, bool ReplaceCRLF)
        {
            if (Value == null)
                return "";
            string ReturnValue = Value.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
            if (ReplaceCRLF)
            {
                ReturnValue = ReturnValue.Replace("\r\n", @"<br>");
            }
            return ReturnValue;
        }

        /// <summary>
        /// Draws a ResultValue as left-aligned, vertically centred text in DisplayRectangle. A null
        /// value draws nothing, and a value flagged IsNull draws "(null)" in the tertiary text
        /// colour. Static-list values also show their display name beside the value, and picture
        /// blobs are drawn as a zoomed image followed by the value text. Value types without a case
        /// in the switch draw nothing.
        /// </summary>
        public static void DrawResultValue(Graphics Graphics, Color TextColor, Font Font, Rectangle DisplayRectangle, DotNet.AppRuntime.ResultValue Value, DotNet.AppRuntime.StepAttributesBase StepAttributes)
        {
            if (Value == null)
                return;

            if (Value.IsNull)
            {
                Graphics.DrawString("(null)", Font, DotNet.Controls.GraphicCache.GetBrush(DotNet.Controls.GraphicCache.TertiaryTextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterFormat);
                return;
            }

            switch (Value.ValueType)
            {
                case TelleRa.AppRuntime.ResultValueType.String:
                case TelleRa.AppRuntime.ResultValueType.Int64:
                case TelleRa.AppRuntime.ResultValueType.Double:
                    Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);

                    // Show the list display name beside the stored value.
                    if (StepAttributes != null && StepAttributes.ListDefinition != null && StepAttributes.ListDefinition.ListType == TelleRa.Database.ListType.Static)
                    {
                        // A negative index means the value is not among the list's database
                        // values, and only the raw value is drawn.
                        int Index = StepAttributes.ListDefinition.FindIndexForValue(Value.GetValueAsObject());
                        if (Index >= 0)
                        {
                            int Offset = Graphics.MeasureString(Value.ToString(), Font, DisplayRectangle.Width, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat).ToSize().Width;
                            // The gap after the measured text is 1/32 of the DPI width, which is 3
                            // pixels at 96 DPI.
                            Offset += Convert.ToInt32(UserInterface.UI.CurrentDPI.Width * 0.03125);
                            Rectangle ListRectangle = new Rectangle(DisplayRectangle.Left + Offset, DisplayRectangle.Top, DisplayRectangle.Width - Offset, DisplayRectangle.Height);
                            string ListDisplayName = StepAttributes.ListDefinition.GetDisplayName(Index);
                            if (ListDisplayName != null)
                                Graphics.DrawString(ListDisplayName, Font, DotNet.Controls.GraphicCache.GetBrush(DotNet.Controls.GraphicCache.TertiaryTextColor), ListRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                        }
                    }
                    break;
                case TelleRa.AppRuntime.ResultValueType.DateTime:
                    Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                    break;
                case TelleRa.AppRuntime.ResultValueType.Blob:
                    try
                    {
                        DotNet.AppRuntime.ResultBlobValue Blob = (DotNet.AppRuntime.ResultBlobValue)Value.GetValueAsObject();
                        if (Blob.IsPictureType)
                        {
                            // The picture is drawn with an 8-pixel left margin. The text then
                            // starts 8 pixels after the drawn width, which DrawPictureZoomed
                            // returns as the rectangle it actually used.
                            Rectangle PictureRectangle = new Rectangle(DisplayRectangle.Left + 8, DisplayRectangle.Top, DisplayRectangle.Width - 8, DisplayRectangle.Height);
                            Rectangle DrawnRectangle = UserInterface.UI.DrawPictureZoomed(Graphics, Blob.GetAsBitmap(), PictureRectangle, StringAlignment.Near, StringAlignment.Center, 1, false);
                            PictureRectangle = new Rectangle(PictureRectangle.Left + DrawnRectangle.Width + 8, DisplayRectangle.Top, PictureRectangle.Width - DrawnRectangle.Width - 8, DisplayRectangle.Height);
                            Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), PictureRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                        }
                        else
                        {
                            Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                        }
                    }
                    catch
                    {
                        // Any failure while reading or drawing the blob falls back to the plain
                        // text form of the value.
                        Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                    }
                    break;
                case TelleRa.AppRuntime.ResultValueType.Boolean:
                    Graphics.DrawString(Value.ToString(), Font, DotNet.Controls.GraphicCache.GetBrush(TextColor), DisplayRectangle, DotNet.Controls.GraphicCache.LeftCenterSingleLineFormat);
                    break;
            }
        }

        /// <summary>
        /// Converts RTF to HTML spans. The RTF is loaded into an off-screen RichTextBox, and its
        /// formatting is read one character at a time.
        /// </summary>
        public class RTFtoHTML
        {
            /// <summary>
            /// A snapshot of the selection's font and colour. Comparing two snapshots decides where
            /// one span ends and the next begins.
            /// </summary>
            private class RTFtoHTMLFormatting
            {
                bool bold = false;
                bool italic = false;
                bool underline = false;
                bool strikethrough = false;
                string fontFace = "Segoe UI";
                double fontSize = 9;
                Color fontColor = Color.Black;

                /// <summary>
                /// Reads the current selection, so callers select the character before constructing
                /// the snapshot.
                /// </summary>
                public RTFtoHTMLFormatting(System.Windows.Forms.RichTextBox RTFControl)
                {
                    bold = RTFControl.SelectionFont.Bold;
                    italic = RTFControl.SelectionFont.Italic;
                    underline = RTFControl.SelectionFont.Underline;
                    strikethrough = RTFControl.SelectionFont.Strikeout;
                    fontFace = RTFControl.SelectionFont.FontFamily.Name;
                    fontSize = RTFControl.SelectionFont.SizeInPoints;
                    fontColor = RTFControl.SelectionColor;
                }

                /// <summary>
                /// Font size is not part of the comparison. A run that changes only in size
                /// therefore stays in one span and takes the size of its first character.
                /// </summary>
                public bool IsSameFormat(RTFtoHTMLFormatting target)
                {
                    if (bold != target.bold) return false;
                    if (italic != target.italic) return false;
                    if (underline != target.underline) return false;
                    if (strikethrough != target.strikethrough) return false;
                    if (fontFace != target.fontFace) return false;
                    if (fontColor != target.fontColor) return false;

                    return true;
                }

                /// <summary>
                /// Uses the CSS font shorthand in the order style, variant, weight,
                /// size/line-height, family. Example: italic, not bold, 9pt Segoe UI gives
                /// "font:italic normal normal 9pt/normal Segoe UI;", followed by the colour.
                /// </summary>
                public string GetSpanHTML()
                {
                    string result = "<SPAN style=\"font:";
                    result += italic ? "italic " : "normal ";
                    result += "normal ";
                    result += bold ? "bold " : "normal ";
                    result += fontSize.ToString() + "pt/normal ";
                    result += fontFace + ";";
                    if (strikethrough || underline)
                    {
                        result += "text-decoration:";
                        if (strikethrough)
                            result += "line-through ";
                        if (underline)
                            result += "underline";
                        result += ";";
                    }
                    result += "color:" + ColorTranslator.ToHtml(fontColor) + ";\">";

                    return result;
                }
            }

            /// <summary>
            /// Returns "" for RTF that has no text. Consecutive characters with equal formatting
            /// merge into one segment, and each segment is wrapped in its own SPAN. Segment text is
            /// inserted without HTML escaping.
            /// </summary>
            public static string Convert(string RTF)
            {
                System.Windows.Forms.RichTextBox MyRTF = new System.Windows.Forms.RichTextBox();
                MyRTF.Rtf = RTF;
                List<string> Segments = new List<string>();
                List<RTFtoHTMLFormatting> Formats = new List<RTFtoHTMLFormatting>();
                string tmpString = "";
                RTFtoHTMLFormatting tmpFormat = null;

                for (int i = 0; i < MyRTF.Text.Length; i++)
                {
                    // Selecting a single character makes SelectionFont and SelectionColor report
                    // that character's formatting.
                    MyRTF.Select(i, 1);
                    if (tmpFormat == null)
                        tmpFormat = new RTFtoHTMLFormatting(MyRTF);

                    RTFtoHTMLFormatting NewFormat = new RTFtoHTMLFormatting(MyRTF);
                    // When the formatting changes, the finished run is stored with its format and
                    // a new run starts at this character. Example: bold "ab" followed by plain "c"
                    // gives two spans, "ab" in bold and "c" plain.
                    if (!NewFormat.IsSameFormat(tmpFormat))
                    {
                        // The RichTextBox text uses "\n" for line breaks, and each one becomes
                        // <BR>.
                        Segments.Add(tmpString.Replace("\n", "<BR>"));
                        Formats.Add(tmpFormat);
                        tmpString = MyRTF.Text.Substring(i, 1);
                        tmpFormat = NewFormat;
                    }
                    else
                    {
                        tmpString += MyRTF.Text.Substring(i, 1);
                    }

                    // The last character closes whichever run is still open, so no text is lost at
                    // the end.
                    if (i == MyRTF.Text.Length - 1)
                    {
                        Segments.Add(tmpString.Replace("\n", "<BR>"));
                        Formats.Add(tmpFormat);
                    }
                }

                string result = "";
                for (int i = 0; i < Segments.Count; i++)
                {
                    result += Formats[i].GetSpanHTML() + Segments[i] + "</SPAN>";
                }

                return result;
            }
        }
        #endregion

        #region Workflow config viewer
        /// <summary>
        /// Renders a workflow configuration form to a bitmap without showing it on screen. The form
        /// is sized from the user's saved settings when they exist, moved fully off-screen, made
        /// transparent, shown, drawn, then closed and disposed, so the caller's form can't be used
        /// afterwards. Any failure returns null; a returned bitmap belongs to the caller.
        /// </summary>
        public static Bitmap CaptureWorkflowConfigImage(LibraryWorkflow Workflow, Form ConfigurationForm)
        {
            try
            {
                ConfigurationForm.Visible = false;
                // Reading Handle forces the window to be created while the form is still hidden.
                IntPtr handle = ConfigurationForm.Handle;

                // Take a peek at what size the dialog should be by analyzing previously saved
                // local settings.
                try
                {
                    string FormName = ConfigurationForm.GetType().FullName;
                    // Settings are stored per login under "Settings_" plus the task connection's
                    // user login, with entries named after the form type's full name followed by
                    // "_Width" and "_Height". A missing entry keeps the form's current size, and
                    // any error here is ignored so the current size is used.
                    TelleRa.DotNet.Serialization.SettingsCollection LocalDisplaySettings = DotNet.Utility.AppSettings.GetSetting<TelleRa.DotNet.Serialization.SettingsCollection>("Settings_" + Workflow.TaskDesigner.Task.DBConnection.UserLogin, new TelleRa.DotNet.Serialization.SettingsCollection());
                    
                    int WidthToSet = ConfigurationForm.Width;
                    int HeightToSet = ConfigurationForm.Height;

                    if (LocalDisplaySettings.HasSetting(FormName + "_Width"))
                        WidthToSet = LocalDisplaySettings.GetSetting<int>(FormName + "_Width", WidthToSet);
                    if (LocalDisplaySettings.HasSetting(FormName + "_Height"))
                        HeightToSet = LocalDisplaySettings.GetSetting<int>(FormName + "_Height", HeightToSet);

                    ConfigurationForm.Size = new Size(WidthToSet, HeightToSet);
                }
                catch { }


                // The bitmap is created after the saved size is applied, so it matches the area
                // that DrawToBitmap renders.
                Bitmap bmp = new Bitmap(ConfigurationForm.Width, ConfigurationForm.Height);

                // Setting Left to -1 minus Width puts the right edge at -1, entirely left of the
                // screen origin; for example, a width of 400 gives Left -401. Opacity 0 hides the
                // form further, while Show still lets its controls lay out and paint.
                ConfigurationForm.Left = -1 - ConfigurationForm.Width;
                ConfigurationForm.Opacity = 0;
                ConfigurationForm.TopMost = true;
                ConfigurationForm.Show();
                ConfigurationForm.DrawToBitmap(bmp, new Rectangle(0, 0, ConfigurationForm.Width, ConfigurationForm.Height));
                ConfigurationForm.Close();
                ConfigurationForm.Dispose();
                return bmp;
            }
            catch { return null; }
        }

        /// <summary>
        /// Shows a preview of one workflow line's configuration near Location. It builds a title,
        /// then asks functions that implement MFFunctionPeekConfigurationInterface for a snapshot
        /// image. Other known functions supply a text summary instead, and unknown functions get
        /// neither.
        /// </summary>
        public static void ShowWorkflowConfigImage(LibraryWorkflow Workflow, TaskDesigner TaskDesigner, Point Location)
        {
            // WorkflowBase is null when the engine lacks the function. The title then shows the
            // function ID instead, and the viewer says that no quick peek is available.
            DotNet.Workflow.MFFunctionInterface WorkflowBase = TaskDesigner.WorkflowDesignEngine.HasFunctionID(Workflow.FunctionID) ? TaskDesigner.WorkflowDesignEngine[Workflow.FunctionID] : null;
            LibraryWorkflowCollection WorkflowCollection = Workflow.Parent;

            string Title = "";
            if (WorkflowCollection != null)
            {
                string EventTypeDescr = EnumDescription<TelleRa.DotNet.Workflow.WorkflowEventType>.GetDisplayName(Workflow.WorkflowType);

                if (WorkflowCollection.Parent is LibraryStep)
                {
                    Title = "[Step \"" + ((LibraryStep)WorkflowCollection.Parent).StepName + @""": ";

                    if (Workflow.WorkflowType == TelleRa.DotNet.Workflow.WorkflowEventType.AfterStepValueChange && ((LibraryStep)WorkflowCollection.Parent).InputType == TelleRa.AppRuntime.ResultType.Function)
                        EventTypeDescr = @"function step pressed";
                }
                else
                    Title = "[App \"" + WorkflowCollection.ParentTask.Name + @""": ";

                Title += EventTypeDescr + @"] ";
            }

            // EvaluationOrder is zero-based, and the +1 matches the line numbers printed in the
            // documentation.
            Title += (WorkflowBase == null ? Workflow.FunctionID : WorkflowBase.DisplayName) + @" - Line " + (Convert.ToInt32(Workflow.EvaluationOrder + 1));
            if (Workflow.Disabled)
                Title += @" (DISABLED)";

            Bitmap ConfigImage = null;
            string Summary = null;
            if (WorkflowBase != null && WorkflowBase is DotNet.Workflow.MFFunctionPeekConfigurationInterface)
            {
                try
                {
                    Workflow.TaskDesigner = TaskDesigner; // Must assign for display support.
                    ConfigImage = ((DotNet.Workflow.MFFunctionPeekConfigurationInterface)WorkflowBase).GetConfigDialogSnapshot(Workflow);
                }
                finally
                {
                    Workflow.TaskDesigner = null; // Clear here. Will be reassigned on recompile.
                }
            }
            else
            {
                Summary = WorkflowBase == null ? null : WorkflowBase.GetConfigSummary(Workflow);
            }

            frmWorkflowConfigViewer.ShowWorkflowConfig(ConfigImage, Summary, Title, null, Location);

        }

        /// <summary>
        /// Hides the viewer that ShowWorkflowConfigImage opened.
        /// </summary>
        public static void HideWorkflowConfigImage()
        {
            frmWorkflowConfigViewer.HideWorkflowConfig();
        }

        #endregion

        #region Theme methods
        public static int SelectedThemeIndex
        {
            get { return selectedThemeIndex; }
            set
            {
                // Assigning the current value does nothing. Other values are clamped to the loaded
                // range: with three themes, 7 becomes 2 and -1 becomes 0. Count is read from
                // themes, so LoadThemes must have run first.
                if (selectedThemeIndex != value)
                {
                    if (value < 0)
                        selectedThemeIndex = 0;
                    else if (value > themes.Count - 1)
                        selectedThemeIndex = themes.Count - 1;
                    else
                        selectedThemeIndex = value;
                }
            }
        }

        public static TelleRa.DotNet.ScreenDesign.Theme SelectedTheme
        {
            // Returns the theme at the stored index, so themes must be loaded before this is read.
            get { return themes[selectedThemeIndex]; }
        }

        public static TelleRa.DotNet.ScreenDesign.Themes Themes
        {
            get { return themes; }
        }

        /// <summary>
        /// Runs only while themes is null and does nothing afterwards. It reads the serialized
        /// theme set and the selected index from the connection's user preferences. On failure it
        /// installs the default set from LoadThemes(null) with index 0 and then rethrows, so
        /// callers that catch the error can still use SelectedTheme.
        /// </summary>
        public static void LoadThemes(TelleRa.DotNet.Database.DBConnection Connection)
        {
            if (themes == null)
            {
                try
                {
                    byte[] settings = Connection.UserPreferences.GetSetting<byte[]>("Themes", null);
                    themes = TelleRa.DotNet.ScreenDesign.Themes.LoadThemes(settings);
                    selectedThemeIndex = Connection.UserPreferences.GetSetting<int>("SelectedThemeIndex", 0);
                }
                catch
                {
                    themes = TelleRa.DotNet.ScreenDesign.Themes.LoadThemes((byte[])null);
                    selectedThemeIndex = 0;
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the selected index and the serialized theme set back to user preferences; themes
        /// must already be loaded.
        /// </summary>
        public static void CommitThemesChanges(TelleRa.DotNet.Database.DBConnection Connection)
        {
            Connection.UserPreferences.SetSetting("SelectedThemeIndex", selectedThemeIndex);
            Connection.UserPreferences.SetSetting("Themes", themes.SaveToBytes());
        }

        #endregion

        #region Screen design methods

        /// <summary>
        /// Applies a theme to an existing layout: page-level settings first, then each control's
        /// default style on every page and view. Direct children of top-level controls are styled
        /// too, but children of those children are not visited.
        /// </summary>
        public static void ApplyThemeToLayout(TelleRa.DotNet.ScreenDesign.Theme Theme, TelleRa.DotNet.ScreenDesign.MFScreenLayout TargetLayout, LibraryTask Task)
        {
            // Apply default looking for page.
            TelleRa.DotNet.ScreenDesign.StyleInfo PageInfo = Theme.PageStyle.Clone();
            TargetLayout.BackColor = (Color)PageInfo.GetProperty("BackColor", Color.White);
            TargetLayout.BackColorBlend = (Color)PageInfo.GetProperty("BackColorBlend", Color.Empty);
            // NoImage is the fallback when the style has no BackgroundImage, and any value that is
            // not a Bitmap clears the layout's image.
            object o = PageInfo.GetProperty("BackgroundImage", new TelleRa.DotNet.ScreenDesign.NoImage());
            if (o is Bitmap)
            {
                TargetLayout.BackgroundImage = (Bitmap)o;
            }
            else
            {
                TargetLayout.BackgroundImage = null;
            }
            TargetLayout.AllowAutomaticPagination = (bool)PageInfo.GetProperty("AllowAutomaticPagination", false);


            // Apply default look to pages / controls
            uint c = TargetLayout.PageCount;
            for (uint pageiter = 0; pageiter < c; pageiter++)
            {
                TelleRa.DotNet.ScreenDesign.MFPage CurrentPage = TargetLayout[pageiter];

                uint d = CurrentPage.PageViewCount;
                for (uint pageviewiter = 0; pageviewiter < d; pageviewiter++)
                {
                    TelleRa.DotNet.ScreenDesign.MFPageView CurrentPageView = CurrentPage[pageviewiter];

                    TelleRa.DotNet.ScreenDesign.MFControls Controls = CurrentPageView.Controls;

                    uint count = Controls.Count;
                    for (uint cntlIter = 0; cntlIter < count; cntlIter++)
                    {
                        TelleRa.DotNet.ScreenDesign.MFControl MFControl = Controls.GetControlByIndex(cntlIter);

                        TelleRa.DotNet.ScreenDesign.StyleInfo DefaultStyle = Theme.GetDefaultStyleForControl(MFControl);
                        DefaultStyle.ApplyStyleToControl(Task, MFControl);

                        if (MFControl.ChildControls != null)
                        {
                            uint childcount = MFControl.ChildControls.Count;
                            for (uint childIter = 0; childIter < childcount; childIter++)
                            {
                                TelleRa.DotNet.ScreenDesign.MFControl Child = MFControl.ChildControls.GetControlByIndex(childIter);
                                TelleRa.DotNet.ScreenDesign.StyleInfo DefaultStyle2 = Theme.GetDefaultStyleForControl(Child);
                                DefaultStyle2.ApplyStyleToControl(Task, Child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates default layouts only when the task has none: a desktop and tablet layout, and a
        /// handheld layout. Each is filled by CreateDefaultLayout using the selected theme, and the
        /// collection is then serialized into FromTask.ScreenLayout.
        /// </summary>
        public static void CreateScreenLayouts(LibraryTask FromTask)
        {
            if (FromTask.ScreenLayout == null)
            {
                try
                {
                    // Errors are ignored here. If themes was still null, LoadThemes has installed
                    // the defaults before rethrowing, so SelectedTheme still has a value.
                    LoadThemes(FromTask.DBConnection);
                }
                catch { }

                TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection MFCollection = new TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection();
                MFCollection.Add(TelleRa.ScreenDesign.ScreenLayoutType.Device, null, new List<string>(new string[] { "Desktop", "Tablet" }), "Any Desktop Device", false);
                MFCollection[0].PortraitWidth = 640; // Scale above DPI 96 will impact; use 640 as DeviceControl min width.
                MFCollection[0].PortraitHeight = 480;
                MFCollection[0].SupportsMultipleViews = false;
                CreateDefaultLayout(SelectedTheme, FromTask, MFCollection[0]);

                MFCollection.Add(TelleRa.ScreenDesign.ScreenLayoutType.Device, null, new List<string>(new string[] { "Handheld" }), "Any Handheld Device", false);
                // The handheld sizes scale with DPI. At 96 DPI the portrait size is 192 by 312
                // pixels, and the landscape size swaps to 312 by 192.
                MFCollection[1].PortraitWidth = Convert.ToInt32(UserInterface.UI.CurrentDPI.Width * 2f); // Scale above DPI 96 will impact; start at double CurrentDPI.
                MFCollection[1].PortraitHeight = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 3.25);
                MFCollection[1].LandscapeWidth = MFCollection[1].PortraitHeight;
                MFCollection[1].LandscapeHeight = MFCollection[1].PortraitWidth;
                MFCollection[1].SupportsMultipleViews = true;
                CreateDefaultLayout(SelectedTheme, FromTask, MFCollection[1]);

                FromTask.ScreenLayout = MFCollection.SaveToBytes();
            }
        }

        /// <summary>
        /// Rebuilds a layout from scratch. It applies the theme's page settings, then stacks one
        /// control per eligible step from top to bottom with a 4-pixel border, and opens a new page
        /// whenever the next control would pass the bottom border.
        /// </summary>
        public static void CreateDefaultLayout(TelleRa.DotNet.ScreenDesign.Theme Theme, LibraryTask FromTask, TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout)
        {
            Layout.ClearLayout();

            // Apply default looking
            TelleRa.DotNet.ScreenDesign.StyleInfo PageInfo = Theme.PageStyle;
            Layout.BackColor = (Color)PageInfo.GetProperty("BackColor", Color.White);
            Layout.BackColorBlend = (Color)PageInfo.GetProperty("BackColorBlend", Color.Empty);
            object o = PageInfo.GetProperty("BackgroundImage", new TelleRa.DotNet.ScreenDesign.NoImage());
            if (o is Bitmap)
            {
                Layout.BackgroundImage = (Bitmap)o;
            }
            else
            {
                Layout.BackgroundImage = null;
            }
            Layout.AllowAutomaticPagination = (bool)PageInfo.GetProperty("AllowAutomaticPagination", false);
            
            // *************************************************************************
            // * PLACE PAGE OVERRIDE STYLING ABOVE THIS LINE                           *
            // * ADD ADDITIONAL INFORMATION TO BE APPLIED TO ALL PAGES BELOW THE LINE  *
            // *************************************************************************

            Layout[0].Name = "Page 1";
            int StepCount = FromTask.LibrarySteps.Count;
            int StepCounter = 0;
            TelleRa.DotNet.ScreenDesign.MFPage Page = Layout[0];
            int BorderSize = 4;
            int YOffset = BorderSize;

            while (StepCounter < StepCount)
            {
                LibraryStep Step = FromTask.LibrarySteps[StepCounter];
                // Three kinds of step are skipped: deleted steps; on Device layouts, every step
                // that can't store data; and on other layouts, steps that can't store data unless
                // they are function steps.
                if (Step.IsDeleted || (Layout.TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Device && !Step.CanStoreData) || (!Step.CanStoreData && Step.InputType != TelleRa.AppRuntime.ResultType.Function))
                {
                    StepCounter++;
                    continue;
                }

                // Create a new MFControl containing any regsitered designer styles for the step.
                TelleRa.DotNet.ScreenDesign.MFControl NewControl = CreateDefaultControlForStep(Theme, Layout, Step, Layout.PortraitWidth, BorderSize);

                // Move to the next page if there isn't room.  Else increment and add the control.
                NewControl.Top = YOffset;
                // Example: with a portrait height of 480, a border of 4, YOffset 440 and a control
                // height of 40, the sum 480 exceeds 476, so a new page starts and the control is
                // placed at top 4.
                if (NewControl.Top + NewControl.Height > Layout.PortraitHeight - BorderSize)
                {
                    Layout.AddPage();
                    Page = Layout[Layout.PageCount - 1];
                    Page.Name = "Page " + Convert.ToInt32(Page.PageIndex + 1);
                    YOffset = BorderSize;
                    NewControl.Top = YOffset;
                }
                
                // TabIndex is the step's position in the full step list. Skipped steps leave gaps,
                // but the tab order still follows the list.
                NewControl.TabIndex = StepCounter;
                // Controls always go into the first view of the current page.
                Page[0].Controls.Add(NewControl);
                // The next control starts one border below the bottom of this one.
                YOffset += NewControl.Height + BorderSize;

                StepCounter++;

            }


        }

        /// <summary>
        /// Builds a temporary WinForms proxy control for the step, sizes it, and returns an
        /// MFControl record made from it. The proxy and its temporary parent are disposed before
        /// returning, so only the record survives.
        /// </summary>
        public static TelleRa.DotNet.ScreenDesign.MFControl CreateDefaultControlForStep(TelleRa.DotNet.ScreenDesign.Theme Theme, TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout, LibraryStep Step, int PageWidth, int BorderSize)
        {
            Control TargetControl;
            if (Step.InputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
            {
                TargetControl = new TelleRa.DotNet.ScreenDesign.ClientGridProxy();
                // Under Mono the window made by the grid's font setter gives it 1×1 pixel; the grid
                // starts empty as on Windows, so the default height below is applied.
                TargetControl.Size = Size.Empty;
            }
            else
            {
                TargetControl = new TelleRa.DotNet.ScreenDesign.StepControlProxy();
            }

            Size ExpectedSize = Size.Empty;

            // The temporary parent panel gives AutoSize a container to measure against. It is
            // detached and disposed after the record is made.
            PageViewPanelThumb Parent = new PageViewPanelThumb(Layout, false, Step.Parent.Parent); // Needed for auto size.
            TargetControl.Parent = Parent; // Need to fake parent for default controls so AutoSize works.

            SetControlPropertiesFromStep(Theme, Layout, Step, TargetControl, ref ExpectedSize);

            TargetControl.Left = BorderSize;


            // Pre-set Width based on Page Width.  Not active if step itself has a default size.
            if (ExpectedSize.Width == 0 && TargetControl.Width == 0)
            {
                TargetControl.Width = PageWidth - (BorderSize * 2);
            }

            // Force Height based on defaults by control type.
            if (ExpectedSize.IsEmpty)
            {
                TargetControl.Width = PageWidth - (BorderSize * 2);
                if (Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.ComboList || Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.Lookup_Multiple)
                    TargetControl.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 1.5);
                else if (Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.Slider)
                    TargetControl.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * .1875);
                else if (TargetControl.Height == 0)
                    TargetControl.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 1.5);
            }
            

            TelleRa.DotNet.ScreenDesign.MFControl ReturnControl = new TelleRa.DotNet.ScreenDesign.MFControl(TargetControl);
            
            // Cleanup
            TargetControl.Parent = null;
            Parent.Dispose();
            TargetControl.Dispose();
            TargetControl = null;

            return ReturnControl;
        }

        /// <summary>
        /// Sets the name, anchors, style and binding on a proxy created for the step. Grid steps
        /// get a one-column definition when they have none. Other steps get a style chosen from the
        /// input mechanism, the theme defaults and a caption, and on Device layouts a style and
        /// height chosen by input type. ExpectedSize reports the resulting size for non-grid steps
        /// only.
        /// </summary>
        public static void SetControlPropertiesFromStep(TelleRa.DotNet.ScreenDesign.Theme Theme, TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout, LibraryStep Step, Control TargetControl, ref Size ExpectedSize)
        {
            if (Step.InputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
            {
                TelleRa.DotNet.Controls.ClientGrid SGC = (TelleRa.DotNet.Controls.ClientGrid)TargetControl;
                SGC.Name = Step.StepName;
                // A sizable layout that isn't a Device layout lets the grid stretch with its
                // container; otherwise it is anchored only to the left and top.
                if (Layout.Sizable && Layout.TargetDevice != TelleRa.ScreenDesign.ScreenLayoutType.Device)
                {
                    SGC.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                }
                else
                {
                    SGC.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                }

                // Prime grid definition before apply default styles.
                DotNet.AppRuntime.GridDefinition StepDefinition = Step.Attributes.GridDefinition;
                if (StepDefinition == null)
                {
                    // The new definition is stored on the step's attributes, so the step keeps
                    // this column after the call.
                    StepDefinition = new DotNet.AppRuntime.GridDefinition();
                    StepDefinition.AddColumn(new DotNet.AppRuntime.GridColumnDefinition("Column1", TelleRa.AppRuntime.ResultType.String, TelleRa.AppRuntime.ResultInputMechanism.NotSpecified, null));
                    Step.Attributes.GridDefinition = StepDefinition;
                }
                SGC.Bind("DESIGNER", Step.StepName, null, true);
                TelleRa.DotNet.ScreenDesign.StyleInfo DefaultStyle = Theme.GetDefaultStyleForControl(SGC);
                DefaultStyle.ApplyStyleToControl(Step.Parent.Parent, SGC);
            }
            else
            {
                TelleRa.DotNet.Controls.ClientStep CS = (TelleRa.DotNet.Controls.ClientStep)TargetControl;
                CS.Name = Step.StepName;
                // Function steps never stretch, even on sizable layouts.
                if (Layout.Sizable && Layout.TargetDevice != TelleRa.ScreenDesign.ScreenLayoutType.Device && Step.InputType != TelleRa.AppRuntime.ResultType.Function)
                {
                    CS.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                }
                else
                {
                    CS.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                }

                CS.Style = InputMechanismToStepStyle(Step.InputMechanism);

                TelleRa.DotNet.ScreenDesign.StyleInfo DefaultStyle = Theme.GetDefaultStyleForControl(CS);
                DefaultStyle.ApplyStyleToControl(Step.Parent.Parent, CS);

                // Apply label caption if it isn't already set by the theme.
                if (!DefaultStyle.HasProperty("LabelCaption"))
                    CS.LabelCaption = Step.DefaultPrompt;


                // Captured after theme styling. A non-empty size here keeps
                // CreateDefaultControlForStep from overriding the width and height.
                ExpectedSize = CS.Size;

                // Link buttons keep a fixed size.
                if (Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.FunctionButton)
                {
                    CS.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                    CS.Size = new Size(100, 28);
                    ExpectedSize = CS.Size;
                }


                // At this point we have a control.  Determine if we need to 
                // dock it in the control based on the target device argument.
                //
                // Also check the new size of the control.  This is so strict controls
                // that can't resize well are constrained to the default size
                // they were created with.
                //
                if (Layout.TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Device)
                {
                    switch (Step.InputType)
                    {
                        case TelleRa.AppRuntime.ResultType.Drawing:
                        case TelleRa.AppRuntime.ResultType.Photo:
                        case TelleRa.AppRuntime.ResultType.File:
                        case TelleRa.AppRuntime.ResultType.DigitalSignature:
                            CS.Style = TelleRa.ScreenDesign.StepStyle.FileAttachment;
                            CS.LabelAlignment = TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Center;
                            CS.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 1.5);
                            break;
                        case TelleRa.AppRuntime.ResultType.Function:
                            CS.Style = TelleRa.ScreenDesign.StepStyle.FunctionButton;
                            CS.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 1.5);
                            break;
                        default:
                            CS.Style = TelleRa.ScreenDesign.StepStyle.TextBox;
                            if (Step.InputType == TelleRa.AppRuntime.ResultType.Integer && Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.Slider)
                            {
                                CS.Style = TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallUpDown;
                                CS.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 0.1875) + 1; // Recommended height of 12 at 96 dpi
                                CS.LabelPosition = TelleRa.ScreenDesign.LabelPosition.None;
                            }
                            else if (Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.ComboList)
                            {
                                CS.Style = TelleRa.ScreenDesign.StepStyle.TextBox;
                                CS.Height = Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * 1.5);
                            }
                            else
                            {
                                CS.Style = TelleRa.ScreenDesign.StepStyle.TextBox;
                                using (Graphics Graphics = CS.CreateGraphics())
                                {
                                    // Sets a height of one text line: "Xj_" spans the cap height,
                                    // a descender and the underscore, measured in the control's
                                    // own font.
                                    CS.Height = Convert.ToInt32(Graphics.MeasureString("Xj_", CS.Font).Height);
                                }
                            }
                            break;
                    }

                    // On Device layouts the caption is the step name, replacing the prompt or
                    // theme caption set above.
                    CS.LabelCaption = Step.StepName;
                    ExpectedSize = CS.Size;
                }

                // The record is created first because Bind receives it.
                TelleRa.DotNet.ScreenDesign.MFControl ReturnControl = new TelleRa.DotNet.ScreenDesign.MFControl(CS);
                CS.Bind("DESIGNER", Step.StepName, ReturnControl);
            }
        }

        /// <summary>
        /// Maps each input mechanism to the screen StepStyle that displays it. Mechanisms without a
        /// case, including NotSpecified, fall back to TextBox.
        /// </summary>
        public static TelleRa.ScreenDesign.StepStyle InputMechanismToStepStyle(TelleRa.AppRuntime.ResultInputMechanism InputMechanism)
        {
            switch (InputMechanism)
            {
                case TelleRa.AppRuntime.ResultInputMechanism.TextBox:
                    return TelleRa.ScreenDesign.StepStyle.TextBox;
                case TelleRa.AppRuntime.ResultInputMechanism.NumericKeypad:
                    return TelleRa.ScreenDesign.StepStyle.NumericKeypad;
                case TelleRa.AppRuntime.ResultInputMechanism.Calendar:
                    return TelleRa.ScreenDesign.StepStyle.Calendar;
                case TelleRa.AppRuntime.ResultInputMechanism.Popup_Calculator:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallCalculator;
                case TelleRa.AppRuntime.ResultInputMechanism.ComboList:
                    return TelleRa.ScreenDesign.StepStyle.ComboList;
                case TelleRa.AppRuntime.ResultInputMechanism.Slider:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallUpDown;
                case TelleRa.AppRuntime.ResultInputMechanism.FileAttachment:
                    return TelleRa.ScreenDesign.StepStyle.FileAttachment;
                case TelleRa.AppRuntime.ResultInputMechanism.Slide_Show:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallPictureSlideShow;
                case TelleRa.AppRuntime.ResultInputMechanism.Popup_Timespan:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallTimespan;
                case TelleRa.AppRuntime.ResultInputMechanism.Camera:
                    return TelleRa.ScreenDesign.StepStyle.Photograph;
                case TelleRa.AppRuntime.ResultInputMechanism.FunctionButton:
                    return TelleRa.ScreenDesign.StepStyle.FunctionButton;
                case TelleRa.AppRuntime.ResultInputMechanism.CheckBox:
                    return TelleRa.ScreenDesign.StepStyle.CheckBox;
                case TelleRa.AppRuntime.ResultInputMechanism.BarcodeReader:
                    return TelleRa.ScreenDesign.StepStyle.Barcode;
                case TelleRa.AppRuntime.ResultInputMechanism.Slider_Dotted:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultMiddlePopup;
                case TelleRa.AppRuntime.ResultInputMechanism.Popup_Gauge:
                    return TelleRa.ScreenDesign.StepStyle.Client_DefaultSmallGauge;
                case TelleRa.AppRuntime.ResultInputMechanism.Zoom_Picture:
                    return TelleRa.ScreenDesign.StepStyle.ImageOnlyZoom;
                case TelleRa.AppRuntime.ResultInputMechanism.AlphaKeypad:
                    return TelleRa.ScreenDesign.StepStyle.AlphaKeypad;
                case TelleRa.AppRuntime.ResultInputMechanism.DigitalSignatureCapture:
                    return TelleRa.ScreenDesign.StepStyle.DigitalSignature;
                default:
                    return TelleRa.ScreenDesign.StepStyle.TextBox;
            }
        }

        /// <summary>
        /// Supplies sample values for previews. A null task gets a two-column sample grid with rows
        /// Row1 to Row3 and values 1 to 3. A grid step gets four rows built from its own
        /// definition, and an integer slider step gets its default value as text, or "0". Anything
        /// else, including an unknown step name, returns null.
        /// </summary>
        public static object CreateSampleData(LibraryTask Task, string StepName)
        {
            TelleRa.DotNet.ScreenDesign.StepDisplayInfo Result = null;
            if (Task == null)
            {
                TelleRa.DotNet.AppRuntime.GridDefinition Definition = new DotNet.AppRuntime.GridDefinition();
                Definition.AddColumn(new DotNet.AppRuntime.GridColumnDefinition("Column1", TelleRa.AppRuntime.ResultType.String, TelleRa.AppRuntime.ResultInputMechanism.NotSpecified, null));
                Definition.AddColumn(new DotNet.AppRuntime.GridColumnDefinition("Column2", TelleRa.AppRuntime.ResultType.Integer, TelleRa.AppRuntime.ResultInputMechanism.NotSpecified, null));
                TelleRa.DotNet.AppRuntime.ResultGrid Grid = new DotNet.AppRuntime.ResultGrid(Definition);
                for (int i = 1; i < 4; i++)
                {
                    Grid.AddRow(new DotNet.AppRuntime.ResultValue[] { new DotNet.AppRuntime.ResultValue("Row" + i, TelleRa.AppRuntime.ResultType.String), new DotNet.AppRuntime.ResultValue(i, TelleRa.AppRuntime.ResultType.Integer) });
                }
                return Grid;
            }

            LibraryStepCollection Steps = Task.LibrarySteps;
            if (Steps.HasStepName(StepName))
            {
                LibraryStep Step = Steps[StepName];

                if (Step.InputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
                {
                    TelleRa.DotNet.AppRuntime.GridDefinition Definition = Step.Attributes.GridDefinition;
                    TelleRa.DotNet.AppRuntime.ResultGrid Grid = new DotNet.AppRuntime.ResultGrid(Definition);
                    // Counter cycles through the four sample strings across string columns and
                    // rows. Example with two string columns: row 0 gets S[0] and S[1], row 1 gets
                    // S[2] and S[3], and row 2 wraps back to S[0] and S[1]. Column types not
                    // listed in the switch leave a null entry in the row.
                    int Counter = 0;
                    string[] S = new string[4]{
                        "Lorem ipsum dolor sit amet.",
                        "In eros tortor, dapibus id.",
                        "Nullam pellentesque lacinia.",
                        "Integer id massa nec dolor."};
                    for (int row = 0; row < 4; row++)
                    {
                        TelleRa.DotNet.AppRuntime.ResultValue[] Values = new DotNet.AppRuntime.ResultValue[Definition.Count];
                        for (int k = 0; k < Definition.Count; k++)
                        {
                            switch (Definition[k].DataType)
                            {
                                case TelleRa.AppRuntime.ResultType.String:
                                    Values[k] = new DotNet.AppRuntime.ResultValue(S[Counter], Definition[k].DataType);
                                    Counter++;
                                    // This continue moves on to the next column of the enclosing
                                    // for loop. Only after the last string is used does execution
                                    // fall through to reset Counter to 0.
                                    if (Counter < S.Length)
                                        continue;
                                    Counter = 0;
                                    break;
                                case TelleRa.AppRuntime.ResultType.DateTime:
                                    Values[k] = new DotNet.AppRuntime.ResultValue(DateTime.Now, Definition[k].DataType);
                                    break;
                                case TelleRa.AppRuntime.ResultType.Currency:
                                case TelleRa.AppRuntime.ResultType.Double:
                                    // Currency and double columns get the text "123.45", converted
                                    // by ResultValue for the column's type.
                                    Values[k] = new DotNet.AppRuntime.ResultValue("123.45", Definition[k].DataType);
                                    break;
                                case TelleRa.AppRuntime.ResultType.Integer:
                                    Values[k] = new DotNet.AppRuntime.ResultValue(123, Definition[k].DataType);
                                    break;
                                case TelleRa.AppRuntime.ResultType.Drawing:
                                case TelleRa.AppRuntime.ResultType.Photo:
                                case TelleRa.AppRuntime.ResultType.File:
                                    Values[k] = new DotNet.AppRuntime.ResultValue(new DotNet.AppRuntime.ResultBlobValue(Utility.ImageTelleRaLogoLarge, "Fake Image"), Definition[k].DataType);
                                    break;
                            }
                        }
                        Grid.AddRow(Values);
                    }
                    return Grid;
                }
                else if (Step.InputType == TelleRa.AppRuntime.ResultType.Integer && Step.InputMechanism == TelleRa.AppRuntime.ResultInputMechanism.Slider)
                {
                    if (Task.LibrarySteps.HasStepName(StepName))
                    {
                        object o = Task.LibrarySteps[StepName].Attributes.DefaultValue;
                        if (o != null)
                            return o.ToString();
                        return "0";
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            return Result;
        }

		/// <summary>
		/// Builds live controls for the page view on a temporary panel, sized from the view's
		/// layout and orientation, using session "THUMBNAIL". It then paints the panel and its
		/// controls into a new bitmap. The panel is disposed on return, and the bitmap belongs to
		/// the caller.
		/// </summary>
		public static Bitmap CreatePageViewThumbnail(TelleRa.DotNet.ScreenDesign.MFPageView PageView, LibraryTask Task)
		{
			Bitmap Result = null;
			using (PageViewPanelThumb CurrentViewThumb = new PageViewPanelThumb(PageView.Parent.Parent, PageView.IsLandscape, Task))
            {
                MakeControls("THUMBNAIL", CurrentViewThumb, PageView.Controls, false);

                Size ImageSize = CurrentViewThumb.Size;
                Result = new Bitmap(ImageSize.Width, CurrentViewThumb.Size.Height);
                using (Graphics Graphics = Graphics.FromImage(Result))
                {
                    PaintEventArgs E = new PaintEventArgs(Graphics, Rectangle.Empty);
                    PaintControls(E, CurrentViewThumb);
                }
            }

			return Result;
		}


        #region PaintControls Helper Methods
        /// <summary>
        /// Paints parentControl and then its direct children. Controls that implement MFPaint draw
        /// themselves; others are captured with DrawToBitmap. A parent with zero width or height
        /// returns at once, since no bitmap of that size can be created.
        /// </summary>
        private static void PaintControls(PaintEventArgs pe, Control parentControl)
        {
            if (parentControl.Width == 0 || parentControl.Height == 0)
                return;

            if (parentControl is DotNet.Controls.MFPaint)
            {
                ((DotNet.Controls.MFPaint)parentControl).Paint(pe, Point.Empty, null);
            }
            else
            {
                using (Bitmap b = new Bitmap(parentControl.Width, parentControl.Height))
                {
                    parentControl.DrawToBitmap(b, parentControl.ClientRectangle);
                    pe.Graphics.DrawImage(b, parentControl.Location);
                }
            }


            // Iterates from last to first because in WinForms index 0 is the front of the z-order,
            // so the front-most control is painted last. Hidden and zero-sized children are
            // skipped, and the children's own children are not visited.
            for (int i = parentControl.Controls.Count - 1; i >= 0; i--)
            {
                Control c = parentControl.Controls[i];
                if (c.Width == 0 || c.Height == 0 || !c.Visible)
                    continue;
                if (c is DotNet.Controls.MFPaint)
                {
                    // Clips to the child's bounds while it paints and then restores the parent's
                    // client area, so a child can't draw over its siblings.
                    pe.Graphics.SetClip(c.Bounds);
                    PaintEventArgs Args = new PaintEventArgs(pe.Graphics, c.Bounds);
                    ((DotNet.Controls.MFPaint)c).Paint(Args, c.Location, parentControl);
                    pe.Graphics.SetClip(parentControl.ClientRectangle);
                }
                else
                {
                    using (Bitmap b = new Bitmap(c.Width, c.Height))
                    {
                        c.DrawToBitmap(b, c.ClientRectangle);
                        pe.Graphics.DrawImage(b, c.Location);
                    }
                }
            }
        }
        #endregion

        public static Bitmap CreateControlViewThumbnail(Control Control, Color BackColor)
        {
            // Helper method for thumbnails and image creation
            if (Control is DotNet.Controls.ClientStep)
            {
                ((DotNet.Controls.ClientStep)Control).EnsureSetup();
            }

            // Clears the bitmap to BackColor first, so transparent parts of the control show that
            // colour; PaintControls then draws the control and its direct children on top.
            Bitmap ReturnBitmap = new Bitmap(Control.Width, Control.Height);
            using (Graphics Graphics = Graphics.FromImage(ReturnBitmap))
            {
                Graphics.Clear(BackColor);
                PaintEventArgs E = new PaintEventArgs(Graphics, Rectangle.Empty);
                PaintControls(E, Control);
            }
            return ReturnBitmap;
        }

        /// <summary>
        /// Makes a sample image of a style. It creates a throwaway control of SetType's kind, or a
        /// page panel when SetType is null, sizes it in inches scaled by DPI, applies ForStyle and
        /// paints it. Any failure returns null; a control type with no branch leaves the control
        /// null, and the resulting exception is caught the same way. The finally block disposes any
        /// control it created, and the bitmap belongs to the caller.
        /// </summary>
        public static Bitmap CreateStyleThumbnail(TelleRa.DotNet.ScreenDesign.SetType SetType, TelleRa.DotNet.ScreenDesign.StyleInfo ForStyle, Color BackColor)
        {
            // Create a new GUI control.  Dispose and discard when done.
            Control ControlToCreateStyle = null;
            Bitmap SampleBitmap = null;
            try
            {
                // Create a control of the proper type.
                if (SetType == null)
                {
                    ControlToCreateStyle = new AuthoringUtility.PageViewPanelThumb();
                }
                else if (SetType.ControlType == TelleRa.ScreenDesign.ControlType.Step)
                {
                    ControlToCreateStyle = new TelleRa.DotNet.ScreenDesign.StepControlProxy();
                    ((TelleRa.DotNet.ScreenDesign.StepControlProxy)ControlToCreateStyle).Style = SetType.StepStyle;
                    ((TelleRa.DotNet.ScreenDesign.StepControlProxy)ControlToCreateStyle).LabelCaption = "Default Prompt";
                    ((TelleRa.DotNet.ScreenDesign.StepControlProxy)ControlToCreateStyle).HintText = "(Hint Text)";
                }
                else if (SetType.ControlType == TelleRa.ScreenDesign.ControlType.Shape)
                {
                    ControlToCreateStyle = new TelleRa.DotNet.ScreenDesign.ShapeProxy();
                    ((TelleRa.DotNet.ScreenDesign.ShapeProxy)ControlToCreateStyle).Style = SetType.ShapeType;
                    ((TelleRa.DotNet.ScreenDesign.ShapeProxy)ControlToCreateStyle).Text = "Text";
                }
                else if (SetType.ControlType == TelleRa.ScreenDesign.ControlType.Grid)
                {
                    ControlToCreateStyle = new TelleRa.DotNet.ScreenDesign.ClientGridProxy();
                    ((TelleRa.DotNet.ScreenDesign.ClientGridProxy)ControlToCreateStyle).Bind("Unused", "Unused", null, true);
                }
                else if (SetType.ControlType == TelleRa.ScreenDesign.ControlType.GroupBox)
                {
                    ControlToCreateStyle = new TelleRa.DotNet.ScreenDesign.GroupBoxProxy();
                }

                // Figure initial size hint.
                double UnitWidth = 1.25d;
                double UnitHeight = .5d;
                if (ControlToCreateStyle is TelleRa.DotNet.ScreenDesign.ClientGridProxy)
                {
                    UnitWidth = 2.25d;
                    UnitHeight = 1.5d;
                }
                else if (ControlToCreateStyle is TelleRa.DotNet.ScreenDesign.StepControlProxy)
                {
                    // Account for left/right positioning.
                    if (ForStyle.HasProperty("LabelPosition"))
                    {
                        TelleRa.ScreenDesign.LabelPosition Position = (TelleRa.ScreenDesign.LabelPosition)(ForStyle.GetProperty("LabelPosition", TelleRa.ScreenDesign.LabelPosition.Top));
                        if (Position == TelleRa.ScreenDesign.LabelPosition.Left || Position == TelleRa.ScreenDesign.LabelPosition.Right)
                        {
                            // A side label widens the sample to the label width plus 0.75 inch,
                            // capped at 3 inches. Example: the default 1.25 gives 2.0 inches,
                            // which is 192 pixels at 96 DPI, while a label width of 2.5 gives 3.25
                            // and is capped to 3. A label width of zero or less keeps the 1.25
                            // default.
                            double LabelWidth = (double)ForStyle.GetProperty("LabelWidth", 1.25d);
                            if (LabelWidth > 0)
                                UnitWidth = LabelWidth + .75;
                            if (UnitWidth > 3)
                                UnitWidth = 3;
                        }
                    }
                }

                // Set size.
                ControlToCreateStyle.Size = new Size(Convert.ToInt32(UserInterface.UI.CurrentDPI.Width * UnitWidth), Convert.ToInt32(UserInterface.UI.CurrentDPI.Height * UnitHeight));

                // Apply style props to control.
                ForStyle.ApplyStyleToControl(null, ControlToCreateStyle);
                
                SampleBitmap = AuthoringUtility.CreateControlViewThumbnail(ControlToCreateStyle, BackColor);

                return SampleBitmap;
            }
            catch
            {
                return null;
            }
            finally
            {
                // Cleanup
                if (ControlToCreateStyle != null)
                    ControlToCreateStyle.Dispose();
            }
        }
        #endregion

        #region Make methods
        public static void MakeControls(string SessionID, Control ParentControl, TelleRa.DotNet.ScreenDesign.MFControls Controls, bool ThrowExceptions)
        {
            // Count is read once, and each top-level record is built in index order under
            // ParentControl.
            for (uint i = Controls.Count, iter = 0; iter < i; iter++)
            {
                MakeControl(SessionID, ParentControl, Controls.GetControlByIndex(iter), ThrowExceptions);
            }
        }


        /// <summary>
        /// Creates a live control for one MFControl record and adds it to ParentControl. It then
        /// binds it, or copies attributes for shapes and group boxes, and recurses into the child
        /// records with the new control as their parent. On failure the new control is detached and
        /// disposed, and the method either throws a wrapped message or returns null, depending on
        /// ThrowExceptions.
        /// </summary>
        public static Control MakeControl(string SessionID, Control ParentControl, TelleRa.DotNet.ScreenDesign.MFControl Control, bool ThrowExceptions)
        {
            // Get a new ClientStep or other control
            TelleRa.ScreenDesign.ControlType ControlType = Control.ControlType;
            string Name = Control.Name;
            Control TargetControl;

            switch (ControlType)
            {
                case TelleRa.ScreenDesign.ControlType.Step:
                    TargetControl = new TelleRa.DotNet.Controls.ClientStep();
                    break;
                case TelleRa.ScreenDesign.ControlType.Shape:
                    TargetControl = new TelleRa.DotNet.Controls.Shape();
                    break;
                case TelleRa.ScreenDesign.ControlType.GroupBox:
                    TargetControl = new TelleRa.DotNet.Controls.GroupBox();
                    break;
                case TelleRa.ScreenDesign.ControlType.Grid:
                    TargetControl = new TelleRa.DotNet.Controls.ClientGrid();
                    break;
                default:
                    if (ThrowExceptions)
                        throw new Exception("Unknown control type.");
                    return null;
            }

            try
            {
                // Add the client step now so workflows can hook into methods.
                ParentControl.Controls.Add(TargetControl);


                // Determine if the parent control is a thumbnail... used for layout; assigned to forward controls
                // so designer popups do not get used in thumbnails.
                bool SetDesignPreview = false;
                // Only grids receive SetDesignPreview. It is true when the parent is a
                // PageViewPanelThumb, the panel used for thumbnails and style previews.
                if (ParentControl is Authoring.AuthoringUtility.PageViewPanelThumb)
                    SetDesignPreview = true;


                // Bind the client step with the properties
                switch (ControlType)
                {
                    case TelleRa.ScreenDesign.ControlType.Step:
                        ((TelleRa.DotNet.Controls.ClientStep)TargetControl).Bind(SessionID, Name, Control);
                        break;
                    case TelleRa.ScreenDesign.ControlType.Grid:
                        ((TelleRa.DotNet.Controls.ClientGrid)TargetControl).Bind(SessionID, Name, Control, SetDesignPreview);
                        break;
                    case TelleRa.ScreenDesign.ControlType.GroupBox:
                    case TelleRa.ScreenDesign.ControlType.Shape:
                        // Shapes and group boxes have no binding, so their attributes are copied
                        // straight from the record.
                        TelleRa.DotNet.ScreenDesign.MFControl.CopyAttributesToControl(Control, TargetControl);
                        break;
                }
            }
            catch (Exception ex)
            {
                TargetControl.Parent = null;
                TargetControl.Dispose();
                if (ThrowExceptions)
                {
                    string Message;
                    if (ControlType == TelleRa.ScreenDesign.ControlType.Grid || ControlType == TelleRa.ScreenDesign.ControlType.Step)
                        Message = "The control for the step \"" + Name + "\" could not be created because of an unexpected error: " + ex.Message;
                    else
                        Message = "The control \"" + (Name == null ? "(Unidentified)" : Name) + "Could not be created because of an expected error: " + ex.Message;
                    throw new Exception(Message);
                }    
                return null;
            }

            // Make all children controls
            if (Control != null && Control.ChildControls != null && Control.ChildControls.Count > 0)
            {
                MakeControls(SessionID, TargetControl, Control.ChildControls, ThrowExceptions);
            }


            return TargetControl;
        }


        #endregion

        #region Utilities
        /// <summary>
        /// Builds a GridStyle for NewDefinition that keeps as much as it can of GridStyle, which
        /// was made for OriginalDefinition. Grid-wide settings and colours are copied, column
        /// styles are matched first by name and then by position, and data styles are updated.
        /// "{G:name}" format references are renamed by position, and ExtendedColumn is kept only
        /// while it is still within range.
        /// </summary>
        public static TelleRa.DotNet.ScreenDesign.GridStyle EnsureGridStyleCompatible(DotNet.ScreenDesign.GridStyle GridStyle, DotNet.AppRuntime.GridDefinition OriginalDefinition, DotNet.AppRuntime.GridDefinition NewDefinition)
        {
            // Store off old info if new definition doesn't have it.
            Dictionary<string, TelleRa.DotNet.ScreenDesign.GridColumnStyle> OldColumnStyles = new Dictionary<string, TelleRa.DotNet.ScreenDesign.GridColumnStyle>();
            // Old column styles are keyed by column name, and only columns that have an existing
            // style slot are captured. With no original definition, the current slots are keyed by
            // the new column names instead. A duplicate name would make Dictionary.Add throw.
            if (OriginalDefinition != null)
            {
                for (uint i = 0; i < OriginalDefinition.Count; i++)
                {
                    if (i < GridStyle.ColumnCount)
                        OldColumnStyles.Add(OriginalDefinition[(int)i].ColumnName, GridStyle.GetGridColumnStyle(i));
                }
            }
            else
            {
                for (uint i = 0; i < NewDefinition.Count; i++)
                {
                    OldColumnStyles.Add(NewDefinition[(int)i].ColumnName, GridStyle.GetGridColumnStyle(i));
                }
            }


            TelleRa.DotNet.ScreenDesign.GridStyle NewStyle = new DotNet.ScreenDesign.GridStyle(NewDefinition);
            NewStyle.AllowColumnResizing = GridStyle.AllowColumnResizing;
            NewStyle.AllowRowDragging = GridStyle.AllowRowDragging;
            NewStyle.AllowSorting = GridStyle.AllowSorting;
            NewStyle.DataRowHeight = GridStyle.DataRowHeightDisplay;
            NewStyle.DataStyles = GridStyle.DataStyles;
            NewStyle.SetColors(
                GridStyle.UnusedAreaColor,
                GridStyle.BackgroundColor,
                GridStyle.AlternateColor,
                GridStyle.TextColor,
                GridStyle.HighlightColor,
                GridStyle.HighlightTextColor,
                GridStyle.FixedRowColorLight,
                GridStyle.FixedRowColorDark,
                GridStyle.FixedRowTextColor,
                GridStyle.GridLinesColor);
            NewStyle.ShowBorder = GridStyle.ShowBorder;
            NewStyle.ShowCellFocus = GridStyle.ShowCellFocus;
            NewStyle.ShowHeader = GridStyle.ShowHeader;
            NewStyle.ShowHighlightedRow = GridStyle.ShowHighlightedRow;
            NewStyle.ShowHorizontalGridLines = GridStyle.ShowHorizontalGridLines;
            NewStyle.ShowVerticalGridLines = GridStyle.ShowVerticalGridLines;

            // Copy matching columns to new grid style.
            for (int i = 0; i < NewDefinition.Count; i++)
            {
                string ColumnName = NewDefinition[i].ColumnName;
                // Example: original columns A and B, new columns A and C. A keeps its old style by
                // name. C isn't an old name, and index 1 is below the original count, so it takes
                // hidden, read-only, width and header settings from old column 1. It also takes
                // the format and button style only when both columns share a data type.
                if (OldColumnStyles.ContainsKey(ColumnName))
                {
                    NewStyle.ChangeGridColumnStyle((uint)i, OldColumnStyles[ColumnName]);
                }
                else if (OriginalDefinition != null && i < OriginalDefinition.Count)
                {
                    // Match by column index.
                    TelleRa.DotNet.ScreenDesign.GridColumnStyle newColumnStyle = NewStyle.GetGridColumnStyle((uint)i);
                    TelleRa.DotNet.ScreenDesign.GridColumnStyle oldColumnStyle = GridStyle.GetGridColumnStyle((uint)i);

                    newColumnStyle.Hidden = oldColumnStyle.Hidden;
                    newColumnStyle.ReadOnly = oldColumnStyle.ReadOnly;
                    newColumnStyle.Width = oldColumnStyle.Width;
                    newColumnStyle.HeaderName = oldColumnStyle.HeaderName;
                    newColumnStyle.HeaderAlignment = oldColumnStyle.HeaderAlignment;
                    if (OriginalDefinition[i].DataType == NewDefinition[i].DataType)
                    {
                        newColumnStyle.Format = oldColumnStyle.Format;
                        newColumnStyle.ButtonStyle = oldColumnStyle.ButtonStyle;
                    }

                    NewStyle.ChangeGridColumnStyle((uint)i, newColumnStyle);
                }
            }

            // Data styles are brought up to date for the new definition by GridStyle's own
            // UpdateDataStyles.
            NewStyle.UpdateDataStyles(OriginalDefinition, NewDefinition);

            // Find column format references and replace with new column names based on 
            // ordinal position.
            for (int i = 0; i < (int)NewStyle.ColumnCount; i++)
            {
                TelleRa.DotNet.ScreenDesign.GridColumnStyle style = NewStyle.GetGridColumnStyle((uint)i);
                // Only string columns whose format contains "{G:" are checked for column
                // references.
                if (NewDefinition[i].DataType == TelleRa.AppRuntime.ResultType.String && style.Format.IndexOf("{G:") >= 0)
                {
                    string[] formatRefs = TelleRa.DotNet.Utility.GetTagReferences(style.Format, "{G:", "}");
                    foreach (string refName in formatRefs)
                    {
                        if (!NewDefinition.HasColumn(refName))
                        {
                            // GetColumnIndex is treated as one-based here. Example: format "{G:B}
                            // units", where B was original column 2 and no longer exists; new
                            // column index 1 is C, so the format becomes "{G:C} units". References
                            // to names that still exist are left alone.
                            if (OriginalDefinition != null && OriginalDefinition.HasColumn(refName) && OriginalDefinition.GetColumnIndex(refName) - 1 < NewDefinition.Count)
                            {
                                string newRefName = NewDefinition[OriginalDefinition.GetColumnIndex(refName) - 1].ColumnName;
                                style.Format = style.Format.Replace("{G:" + refName + "}", "{G:" + newRefName + "}");
                                NewStyle.ChangeGridColumnStyle((uint)i, style);
                            }
                        }
                    }
                }
            }



            if (GridStyle.ExtendedColumn <= NewStyle.ColumnCount)
            {
                NewStyle.ExtendedColumn = GridStyle.ExtendedColumn;
            }
            else
            {
                NewStyle.ExtendedColumn = -1;
            }

            return NewStyle;
        }


        /// <summary>
        /// A panel that serves as a drawing surface and as a passive host. It implements the step
        /// event and designer-host interfaces so that bound client controls can be created on it.
        /// Event callbacks do nothing, and value getters return null except GetStepDisplayValue,
        /// which returns sample data. InputEnabled is false, and the designer members that would
        /// edit a page throw.
        /// </summary>
        private class PageViewPanelThumb : Panel, DotNet.Controls.MFPaint, DotNet.Controls.IClientStepEventHandler, DotNet.ScreenDesign.IMFDesignerHost
        {
            private Color backColorBlend;
            private Bitmap backImage;
            private LibraryTask task;

            /// <summary>
            /// Copies the layout's background colour, blend and image, and takes the size for the
            /// chosen orientation. Task is kept so that GetStepDisplayValue can produce sample
            /// values.
            /// </summary>
            internal PageViewPanelThumb(TelleRa.DotNet.ScreenDesign.MFScreenLayout Layout, bool IsLandscape, LibraryTask Task)
            {
                task = Task;
                this.BackColor = Layout.BackColor;
                backColorBlend = Layout.BackColorBlend;
                backImage = Layout.BackgroundImage == null ? null : Layout.BackgroundImage;

                if (IsLandscape)
                    this.Size = new Size(Layout.LandscapeWidth, Layout.LandscapeHeight);
                else
                    this.Size = new Size(Layout.PortraitWidth, Layout.PortraitHeight);
            }

            public Color BackColorBlend
            {
                get { return backColorBlend; }
                set { backColorBlend = value; }
            }

            public override Image BackgroundImage
            {
                get { return backImage; }
                set
                {
                    if (value == null)
                    {
                        backImage = null;
                        return;
                    }
                    // A Bitmap is kept as given; any other image type is copied into a new Bitmap.
                    if (value is Bitmap)
                    {
                        backImage = (Bitmap)value;
                        return;
                    }
                    backImage = new Bitmap(value);
                }
            }

            /// <summary>
            /// Used for style previews: one inch square at the current DPI. With no task, the
            /// background image is zoomed to fit.
            /// </summary>
            internal PageViewPanelThumb()
            {
                this.Size = TelleRa.DotNet.UserInterface.UI.CurrentDPI.ToSize();
                task = null;
            }

            /// <summary>
            /// Only drops the references; the image is not disposed here, since it can come from
            /// the layout it was built from.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    backImage = null;
                    task = null;
                }
                base.Dispose(disposing);
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
                OnPaintBackground(e, Point.Empty);
            }

            protected override void OnPrint(PaintEventArgs e)
            {
                base.OnPrint(e);
            }

            /// <summary>
            /// With no task, as in style previews, the background image is zoomed into the client
            /// area. Otherwise it is drawn at natural size at Offset, in the same way as the page
            /// itself.
            /// </summary>
            private void OnPaintBackground(PaintEventArgs e, Point Offset)
            {
                UserInterface.UI.PaintControlBackground(this, e, Offset, BackColor, backColorBlend);
                if (backImage != null)
                {
                    if (task == null)
                        UserInterface.UI.DrawPictureZoomed(e.Graphics, backImage, this.ClientRectangle, StringAlignment.Near, StringAlignment.Near, 1, false);
                    else
                        e.Graphics.DrawImage(backImage, Offset.X, Offset.Y);

                }
            }

            /// <summary>
            /// MFPaint entry point used by PaintControls. Only the background is painted here;
            /// PaintControls draws the child controls.
            /// </summary>
            public void Paint(PaintEventArgs pe, Point Offset, Control Control)
            {
                OnPaintBackground(pe, Offset);
            }

            public void ButtonClick(string SessionID, string StepName) { }

            public void LinkClick(string SessionID, string StepName) { }

            public void KeyNavigation(Control StepOrGrid, KeyEventArgs e) { }

            public void GridActionRequest(string SessionID, string StepName, DotNet.AppRuntime.GridActionRequest Request) { }

            public void ClientStepKeyPressed(DotNet.Controls.ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e)
            {
                
            }

            public void FocusChanged(string SessionID, string StepName) { }

            public DotNet.ScreenDesign.GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName, DotNet.ScreenDesign.GridStyle Style, int Row, int Column)
            {
                return null;
            }

            public DotNet.ScreenDesign.StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName)
            {
                // Sample data is reduced to text. With a null task, CreateSampleData returns a
                // grid, and the grid's ToString becomes the displayed value.
                object o = CreateSampleData(task, StepName);
                if (o == null)
                    return null;
                return new DotNet.ScreenDesign.StepDisplayInfo(o.ToString());
            }

            public object GetStepProperty(string SessionID, string StepName, string PropertyName)
            {
                return null;
            }

            public List<DotNet.AppRuntime.RunningListEntry> GetStepListValues(string SessionID, string StepName)
            {
                return null;
            }

            public void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value) { }

            public void SetStepValue(string SessionID, string StepName, object Value) { }

            public object GetStepEditValue(string SessionID, string StepName)
            {
                return null;
            }

            public bool InputEnabled
            {
                get { return false; }
            }

            #region IMFDesignerHost Members

            public Control.ControlCollection ControlCollection { get { return this.Controls; } }
            /// <summary>
            /// Adding components throws, because the panel only renders page views that already
            /// exist.
            /// </summary>
            public void Add(System.ComponentModel.IComponent NewControl) { throw new Exception("The thumbnail maker panel is not for authoring new components.  It is only used to render existing page views into images."); }
            public DotNet.ScreenDesign.MFPageView CurrentPageView { get { throw new Exception("Current Page View not available for thumbnail maker."); } }
            public DotNet.ScreenDesign.MFPage CurrentPage { get { throw new Exception("Current Page not available for thumbnail maker."); } }
            public DotNet.ScreenDesign.MFScreenLayout CurrentLayout { get { throw new Exception("Current Layout not available for thumbnail maker."); } }
            public void PropertiesChanged(Control Control) { }
            public List<Control> CurrentSelection { get { return null; } }
            public LibraryTask Task { get { return task; } }

            #endregion
        }
        #endregion

    }
}
