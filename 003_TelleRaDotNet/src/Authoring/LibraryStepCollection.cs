using System.Data;
using System.Collections;
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Authoring {

  /// <summary>
  /// Contains authored DIY message steps and the references to them through the library tasks. This collection
  /// is the interface for manipulating library step lists.
  /// </summary>
  public class LibraryStepCollection : MFISerialize, IEnumerable<LibraryStep>, System.IDisposable {

    internal TelleRa.DotNet.Database.DBConnection dbConnection;
    private LibraryTask parent;
    private List<LibraryStep> listSteps;


// Constructors and Init -----------------------------

    ////////////////////////////////////////////////////
    // LibraryStepCollection - Constructor
    //
    internal LibraryStepCollection(Database.DBConnection DBConnection, LibraryTask ParentTask) {

      this.dbConnection = DBConnection;
      this.parent = ParentTask;

      // Load the library task steps if saved
      listSteps = new List<LibraryStep>();
      // A negative parent ID means the task hasn't been saved, so there are no rows to load.
      if(parent.ID >= 0) {

        Database.MFDBValues values = new TelleRa.DotNet.Database.MFDBValues(); 
        values.AddInt64(parent.ID);
        Database.MFRecords recordSteps = this.dbConnection.ExecuteReader(
          "SELECT * FROM MF_LIBRARY_STEP WHERE DELETED_BY<0 AND TASKID=? ORDER BY ORDINAL",
          values
        ).GetAsRecords();
        int countRecordSteps = recordSteps.RecordCount;
        if(countRecordSteps > 0) {

          // Every workflow for every step of this task is fetched in one query and grouped by step
          // ID, instead of querying once per step. Rows with a TASKID are excluded.
          Database.MFRecords recordWorkflows = this.dbConnection.ExecuteReader(
            "SELECT MF_LIBRARY_WORKFLOW.* FROM MF_LIBRARY_WORKFLOW INNER JOIN MF_LIBRARY_STEP ON MF_LIBRARY_WORKFLOW.STEPID=MF_LIBRARY_STEP.ID WHERE MF_LIBRARY_WORKFLOW.DELETED_BY<0 AND MF_LIBRARY_WORKFLOW.TASKID IS NULL AND MF_LIBRARY_STEP.TASKID=? ORDER BY STEPID,EVALUATIONORDER",
            values
          ).GetAsRecords();
          Dictionary<long, List<Database.MFRecord>> dictSerializedWorkflows = new Dictionary<long, List<Database.MFRecord>>();
          for(int i = 0; i < recordWorkflows.RecordCount; i++) {
            // Each step's list keeps the query's EVALUATIONORDER ordering.
            long stepID = recordWorkflows[i].GetInt64("STEPID");
            if(!dictSerializedWorkflows.ContainsKey(stepID)) {
              dictSerializedWorkflows.Add(stepID,new List<Database.MFRecord>());
            }
            dictSerializedWorkflows[stepID].Add(recordWorkflows[i]);
          }

          // Load the step records.
          for(int i = 0; i < countRecordSteps; i++) {
            listSteps.Add(new LibraryStep(this, recordSteps[i], dictSerializedWorkflows));
          }
          recordWorkflows.Dispose();
          dictSerializedWorkflows.Clear();

        } // end if countRecordSteps > 0
        recordSteps.Dispose();

      } // end if parent.ID
    }


// Properties ----------------------------------------

    /// <summary>
    /// Get the parent of this collection
    /// </summary>
    public LibraryTask Parent {
      get {
        return this.parent;
      }
    }

    /////////////////////////////////////////////////
    // Count
    //
    /// <summary>
    /// Returns a count of the number of LibraryStep objects in this collection. The deleted ones are also counted.
    /// </summary>
    public int Count {
      get {
        return this.listSteps.Count;
      }
    }

    /////////////////////////////////////////////////
    // CountNonDeleted
    //
    /// <summary>
    /// Returns a count of the number of LibraryStep objects in this collection not deleted.
    /// </summary>
    public int CountNonDeleted {
      get {
        int count = 0;
        for(int i=0; i<this.listSteps.Count; i++) {
          if(!this.listSteps[i].IsDeleted) {
            count++;
          }
        }
        return count;
      }
    }

    /////////////////////////////////////////////////
    // this[int]
    //
    /// <summary>
    /// Accesses a specific authored step by its index. If the step pointer was marked deleted, this
    /// retrieves that step.
    /// </summary>
    public LibraryStep this[int Index] {
      get {
        return this.listSteps[Index];
      }
    }

    /////////////////////////////////////////////////
    // this[string]
    //
    /// <summary>
    /// Gets a step by its name in the runtime as given in <see cref="LibraryStep.StepName"/>. This string to match
    /// is case insensitive.
    /// </summary>
    public LibraryStep this[string StepName] {
      get {
        // Deleted steps are skipped, so a name held only by a deleted step throws just like an
        // unknown name.
        string lowerGetName = StepName.ToLower();
        foreach(LibraryStep stepFind in this.listSteps) {
          if(!stepFind.IsDeleted && stepFind.StepName.ToLower() == lowerGetName) {
            return stepFind;
          }
        }
        throw new MFException(MFErrors.InvalidCollectionIndex);
      }
    }


// Methods -------------------------------------------

    /////////////////////////////////////////////////
    // GetByID
    //
    /// <summary>
    /// Retrieves an authored library step by its Library identity.
    /// </summary>
    /// <param name="LibraryStepID">Library step ID to match</param>
    /// <returns>Step matching the ID</returns>
    public LibraryStep GetByID(long LibraryStepID) {

      // This is definitely not optimized as it loops every call thru all the steps to find a match.
      for(int i=0; i<this.listSteps.Count; i++) {
        // Deleted steps are included, unlike the name and ordinal lookups.
        if(this.listSteps[i].ID == LibraryStepID) {
          return this.listSteps[i];
        }
      }
      
      throw new MFException(MFErrors.InvalidCollectionIndex);
    }

    ////////////////////////////////////////////////////
    // Add - Method
    //
    /// <summary>
    /// Add a new step at the end of the collection
    /// </summary>
    public LibraryStep Add() {
      LibraryStep stepNew = new LibraryStep(this);
      this.listSteps.Add(stepNew);
      this.RenumberOrdinals();
      // Notification failures are swallowed so a faulty listener can't undo an add that has
      // already happened.
      try {
        this.parent.OnStepChange(
          LibraryStepChange.StepAdded, stepNew, null
        );
      } catch {
      }
      return stepNew;
    }

    ////////////////////////////////////////////////////
    // Add - Method
    //
    /// <summary>
    /// Add an already created step at the end of the collection. This may be useful for swapping the contents
    /// of two steps, though that swapping method will most likely be implemented on the step somehow.
    /// </summary>
    internal void Add(LibraryStep ExistingStep) {

      // First adjust rank of current steps if necessary
      this.RenumberOrdinals();

      // Add the step
      ExistingStep.parent = this;
      this.listSteps.Add(ExistingStep);

      try {
        this.parent.OnStepChange(
          LibraryStepChange.StepAdded, ExistingStep, null
        );
      } catch {
      }
    }

    ////////////////////////////////////////////////////
    // AddCopy
    //
    /// <summary>
    /// Add a copy of an existing step. Workflows used by the step are also copied.
    /// </summary>
    /// <param name="StepToCopy">Step to copy</param>
    /// <returns>Returns the new copy of the step</returns>
    public LibraryStep AddCopy(LibraryStep StepToCopy) {
      return this.AddCopy(StepToCopy, -1);
    }

    ////////////////////////////////////////////////////
    // AddCopy
    //
    /// <summary>
    /// Add a copy of an existing step. Workflows used by the step are also copied.
    /// </summary>
    /// <param name="StepToCopy">Step to copy</param>
    /// <param name="InsertBeforeIndex">An index of this collection to insert before, if -1 just appends to the end of this collection.</param>
    /// <returns>Returns the new copy of the step</returns>
    public LibraryStep AddCopy(LibraryStep StepToCopy, int InsertBeforeIndex) {

      // Deep copy via serialization
      byte[] seri = MFSerializer.Serialize(StepToCopy);
      LibraryStep copy = null;
      MFSerializer s = new MFSerializer(seri, false);
      try {
        // The deserializing step constructor reads this context to attach itself to this
        // collection.
        s.AddContext("LIBRARYSTEPCOLLECTION", this);
        copy = new LibraryStep(s);
      } finally {
        s.Close();
      }

      // If the step is in a group, ensure that group exists or the step gets orphaned.
      if(copy.Attributes.GroupName != null && !this.parent.Attributes.AuthoringAttributes.HasStepGroup(copy.Attributes.GroupName)) {
        this.parent.Attributes.AuthoringAttributes.CreateStepGroupCopy(StepToCopy);
      }

      // If the steps workflows are disabled or collapsed, set that too.
      if(StepToCopy.Parent != null && StepToCopy.Parent.Parent != null) {
        try {

          LibraryTask sourceTask = StepToCopy.Parent.Parent;
          AppRuntime.WorkflowAuthoringAttributes attrWorkflows = sourceTask.Attributes.AuthoringAttributes.GetWorkflowAuthoringAttributes();
          if(attrWorkflows != null) {
            List<WorkflowEventType> listEvents = attrWorkflows.GetEventsForStep(StepToCopy.StepName);
            if(listEvents != null) {
              Dictionary<uint, AppRuntime.WorkflowAuthoringAttribute> dictAttr;
              List<LibraryWorkflow> lw;
              foreach(WorkflowEventType type in listEvents) {
                dictAttr = attrWorkflows.GetWorkflowAttributes(StepToCopy.StepName, type);
                if(dictAttr != null) {
                  lw = copy.LibraryWorkflow.GetInExecuteOrder(type);
                  foreach(uint keyorder in dictAttr.Keys) {
                   if(dictAttr[keyorder].Disabled) {
                     // The attribute key is used as an index into the copy's workflows in
                     // execution order, which assumes the copied workflows keep the source's
                     // order.
                     lw[(int)keyorder].Disabled = true;
                   }
                   if(dictAttr[keyorder].Collapsed) {
                     lw[(int)keyorder].Collapsed = true;
                   }
                  }
               }
              }
            }
          }

        } catch {
        }
      }

      // A step serialized from a saved record still carries its identity, so it is made new to be
      // inserted rather than overwrite the source row.
      if(!copy.IsNew) {
        copy.MakeNew();
      }

      // This check runs before the copy is added, so the copy's own name can't make it match. A
      // new name is given only when the source name is already used by a non-deleted step here.
      bool willAssignNewStepName = this.HasStepName(StepToCopy.StepName);
      if(InsertBeforeIndex < 0) {
        this.listSteps.Add(copy);
      } else {
        this.listSteps.Insert(InsertBeforeIndex, copy);
      }
      this.RenumberOrdinals();
      try {
        this.parent.OnStepChange(
          LibraryStepChange.StepAdded, copy, null
        );
      } catch {
      }

      // Step names can auto-assign to receive a step short-hand symbolic object written out like Step_20110624201620_1.
      // This indicates the step is the 1st step generated in step block from the runtime as indicated by the "_1" suffix.
      // Sometimes a step from the generation can be copied, so we need a unique name when that occurs.
      string oldName;
      try {
        if(willAssignNewStepName) {
          oldName = copy.StepName;
          // Clearing the field first lets the next assignment go through the property's change
          // check even if the new value equals the current one.
          copy.stepName = null; // setting to null allows the next statement to set the name property and not fail on an unchanged check.
          if(copy.InputType == TelleRa.AppRuntime.ResultType.UserObjectBlock) {
            // Name the input object block concordantly with the steps "C" type.
            copy.StepName = "C_" + Utility.CreateGuid(true);
          } else if(oldName.Length >= 76) {
            // If we have a long and an ugly step name, just throw it away rather than trying to write another step class like Step_2011062041620_1Copy
            copy.StepName = "Step_" + System.DateTime.Now.ToBinary().ToString();
          } else {
            copy.StepName = StepToCopy.StepName + "Copy";
          }
        }
      } catch(System.Exception ex) {
        // If renaming throws, the copy is taken back out and ordinals are restored. The StepAdded
        // notification has already gone out by this point.
        this.listSteps.Remove(copy);
        this.RenumberOrdinals();
        throw ex;
      }

      return copy;
    }

    ///////////////////////////////////////////////////////
    // Insert
    //
    /// <summary>
    /// Inserts a new step at a specific place in the ordinalization where the Ordinal is a display number.
    /// Other steps after the insertion point will have their ordinals changed to create room for the new
    /// step. If there is no step with the ordinal specified, creates the step at the end.
    /// </summary>
    /// <param name="BeforeOrdinal">The display number of the step before which the new step is inserted</param>
    /// <param name="AutoGroup">If True, changes this step to the same group as the step before it.</param>
    /// <returns>The new step</returns>
    public LibraryStep Insert(int BeforeOrdinal, bool AutoGroup) {
      LibraryStep newStep = new LibraryStep(this);
      int insertAt = -1;
      for(int i=0; i<this.listSteps.Count; i++) {
        LibraryStep lsTemp = this.listSteps[i];
        // Matching is on the display ordinal rather than the list index. An ordinal that isn't
        // found appends the new step and skips auto-grouping.
        if(lsTemp.Ordinal == BeforeOrdinal) {
          insertAt = i;
          break;
        }
      }
      if(insertAt == -1) {
        this.listSteps.Add(newStep);
      } else {
        string groupNameInsertAt = null;
        try {
          if(AutoGroup && this.listSteps[insertAt].Attributes.GroupName != null && this.parent != null) {
            groupNameInsertAt = this.listSteps[insertAt].Attributes.GroupName;
          }
        } catch {
        }
        this.listSteps.Insert(insertAt, newStep);
        try {
          if(groupNameInsertAt != null) {
            // The group is assigned before renumbering so the new step is pulled into its group's
            // block.
            this.parent.Attributes.AuthoringAttributes.AssignStepsToGroup(new List<LibraryStep>() { newStep }, groupNameInsertAt);
          }
        } catch {
        }
      }
      this.RenumberOrdinals();
      try {
        this.parent.OnStepChange(
          LibraryStepChange.StepAdded, newStep, null
        );
      } catch {
      }
      return newStep;
    }

    ///////////////////////////////////////////////////////
    // MoveSteps
    //
    /// <summary>
    /// Reposition the steps contained in one vector of steps before a given step.
    /// If the step to position before is null, the ExistingSteps will move to the end
    /// of the list of steps.
    /// </summary>
    public void MoveSteps(List<LibraryStep> ExistingSteps, LibraryStep BeforeStep) {
      // The step to move before has to stay in the list, because its index is looked up after the
      // moved steps are removed.
      if(BeforeStep != null && ExistingSteps.Contains(BeforeStep)) {
        throw new MFException(MFErrors.InvalidOperation, "The steps cannot be moved because one of the steps being moved is the step to move before.");
      }
      foreach(LibraryStep st in ExistingSteps) {
        this.listSteps.Remove(st);
      }
      try {
        if(BeforeStep != null) {
          this.listSteps.InsertRange(this.listSteps.IndexOf(BeforeStep), ExistingSteps);
        } else {
          this.listSteps.AddRange(ExistingSteps);
        }
      } catch {
        this.listSteps.AddRange(ExistingSteps);
      }
      this.RenumberOrdinals();
    }

    ////////////////////////////////////////////////////
    // MoveUp
    //
    /// <summary>
    /// Moves an existing step up one ordinal rank. It will now and the step in front of it
    /// will swap positions. If the step is top-most none of this nothing occurs.
    /// </summary>
    /// <param name="ExistingStep">Step in the collection to move up one spot in the ordinal rank.</param>
    public void MoveUp(LibraryStep ExistingStep) {
      int listIndex = this.listSteps.IndexOf(ExistingStep);
      if(listIndex > 0) {

        // Swap the steps
        this.listSteps.RemoveAt(listIndex);
        this.listSteps.Insert(listIndex-1, ExistingStep);

      }
      // Renumbering runs even when nothing moved, and may regroup steps, so one call can shift a
      // step by more than one place when it sits in a group.
      this.RenumberOrdinals();
    }

    ////////////////////////////////////////////////////
    // MoveDown
    //
    /// <summary>
    /// Moves an existing step down one ordinal rank. It will now and the step behind it
    /// will swap positions. If the step is the bottom-most, then none of this occurs.
    /// </summary>
    /// <param name="ExistingStep">Step in the collection to move down one spot in the ordinal rank.</param>
    public void MoveDown(LibraryStep ExistingStep) {
      int listIndex = this.listSteps.IndexOf(ExistingStep);
      // The bound counts only non-deleted steps, which renumbering keeps at the front, so a step
      // never moves down into the deleted tail. Inserting at listIndex+2 before removing at
      // listIndex leaves the step one place lower; with three live steps, moving index 0 inserts
      // at 2 and then removes at 0.
      if(listIndex < this.CountNonDeleted-1) {

        // Swap the steps
        this.listSteps.Insert(listIndex+2, ExistingStep);
        this.listSteps.RemoveAt(listIndex);

      }
      this.RenumberOrdinals();
    }


    ////////////////////////////////////////////////////
    // SaveNoTransaction
    //
    /// <summary>
    /// Save the contents of this collection of LibraryStep objects to the
    /// database without beginning a transaction.
    /// </summary>
    /// <param name="ValidateRecord">Run data integrity checks</param>
    /// <param name="IncludeAll">Save step children</param>
    internal void SaveNoTransaction(bool ValidateRecord, bool IncludeAll) {

      // Ensure the ordinal sequence is correct in the array (with deleted steps at the end).
      this.RenumberOrdinals();

      // Save each step.
      for(int i = 0; i < this.listSteps.Count; i++) {
        this.listSteps[i].SaveNoTransaction(ValidateRecord, IncludeAll);
      }

      // Permanently delete any step that is deleted from this collection
      for(int i=this.listSteps.Count-1; i>=0; i--) {
        LibraryStep fetchStep = this.listSteps[i];
        if(fetchStep.IsDeleted) {
          this.listSteps.RemoveAt(i);
        }
      }

      // Ensure the ordinal sequence is correct in the array after deleting steps.
      this.RenumberOrdinals();
    }

    ////////////////////////////////////////////////////
    // RenumberOrdinals
    //
    /// <summary>
    /// Takes each step currently in the collection and renumbers its position of execution. Deleted steps
    /// get the end of the chain so that the first non-deleted step marks the beginning of sequential
    /// numbering.
    /// </summary>
    /// <remarks>
    /// This method does not check for available reservable ordinal numbers; the renumbering is
    /// done as a sequential series starting at zero.
    /// </remarks>
    internal void RenumberOrdinals() {

      List<LibraryStep> deleted = new List<LibraryStep>();
      List<LibraryStep> notdeleted = new List<LibraryStep>();
      foreach(LibraryStep st in this.listSteps) {
        if(st.IsDeleted) {
          deleted.Add(st);
        } else {
          notdeleted.Add(st);
        }
      }

      // Keep the steps of each group together at the position of the group's first step.
      Dictionary<string, List<LibraryStep>> dictGroupsOut = new Dictionary<string, List<LibraryStep>>();
      string groupName;
      foreach(LibraryStep st in notdeleted) {
        groupName = st.Attributes.GroupName;
        if(groupName != null) {
          if(!dictGroupsOut.ContainsKey(groupName)) {
            dictGroupsOut[groupName] = new List<LibraryStep>();
          }
          dictGroupsOut[groupName].Add(st);
        }
      }
      List<LibraryStep> renumbered = new List<LibraryStep>();
      string stepGroupName;
      foreach(LibraryStep st in notdeleted) {
        stepGroupName = st.Attributes.GroupName;
        if(stepGroupName == null) {
          renumbered.Add(st);
        } else {
          // The whole group is emitted at the first member met and then removed from the
          // dictionary, so later members of the same group add nothing. With A, G1, B, G2 where G1
          // and G2 share a group, the result is A, G1, G2, B.
          if(dictGroupsOut.ContainsKey(stepGroupName)) {
            renumbered.AddRange(dictGroupsOut[stepGroupName]);
            dictGroupsOut.Remove(stepGroupName);
          }
        }
      }

      // Append the deleted ones after the non-deleted ones
      int i;
      for(i=0; i<deleted.Count; i++) {
        renumbered.Add(deleted[i]);
      }
      this.listSteps = renumbered;

      // Set all the new ordinals.
      for(i=0; i<this.listSteps.Count; i++) {
        this.listSteps[i].SetOrdinalValue(i);
      }
    }

    ///////////////////////////////////////////////////////
    // GetByOrdinal
    //
    /// <summary>
    /// Gets a non-deleted step in this collection by its ordinal number.
    /// </summary>
    /// <param name="Ordinal">Ordinal number</param>
    /// <returns>Step with the given ordinal number</returns>
    public LibraryStep GetByOrdinal(int Ordinal) {
      foreach(LibraryStep st in this.listSteps) {
        if(st.Ordinal == Ordinal && !st.IsDeleted) {
          return st;
        }
      }
      throw new MFException(MFErrors.InvalidCollectionIndex);
    }

    ////////////////////////////////////////////////////
    // RemoveStep
    //
    /// <summary>
    /// Remove the requested step from this collection if it is present. This
    /// steps gets removed and is no longer in this task so data loss occurs.
    /// </summary>
    /// <param name="Step">Step to remove</param>
    internal void RemoveStep(LibraryStep Step) {
      try {
        this.listSteps.Remove(Step);
      } catch {
      }
    }

    ////////////////////////////////////////////////////
    // HasStepName
    //
    /// <summary>
    /// Tests for the presence of a step name in this collection. The check is case insensitive. Deleted steps do not count because
    /// they will be removed from the collection.
    /// </summary>
    /// <param name="StepName">Name to find</param>
    /// <returns>True if a step of this name is present</returns>
    public bool HasStepName(string StepName) {
      string lowerCheck = null;
      if(StepName != null) {
        lowerCheck = StepName.ToLower();
      } else {
        return false;
      }
      foreach(LibraryStep st in this.listSteps) {
        // This compares the raw field, so steps whose name field is null never match.
        if(!st.IsDeleted && st.stepName != null && st.stepName.ToLower() == lowerCheck) {
          return true;
        }
      }
      return false;
    }

    public IEnumerator<LibraryStep> GetEnumerator() {
      return this.listSteps.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return this.listSteps.GetEnumerator();
    }


    /////////////////////////////////////////////////
    // Serialize
    //
    /// <summary>
    /// Send this collection off for storage or transmission. To restore the
    /// collection, use the deserializing constructor.
    /// </summary>
    public void Serialize(MFSerializer Serializer) {
      // Version 2 is the sequential list format. The deserializing constructor still reads version
      // 1 through the older array reader.
      Serializer.PushInt32(2);
      Serializer.PushListSequentially(this.listSteps);
    }


    /////////////////////////////////////////////////
    // LibraryStepCollection Constructor
    //
    /// <summary>
    /// If this collection has been serialized, use this constructor to bring
    /// it back to life or to make a copy of it. This constructor pulls in the
    /// serialized data to recreate these objects. If the data is a copy of an
    /// existing collection, then the contents of this constructor must disable
    /// any behaviors which would result in a genuine round trip update.
    /// </summary>
    internal LibraryStepCollection(MFSerializer Serializer) {
      int version = Serializer.GetInt32();
      // Steps need their task, and the task's connection, while they are being rebuilt, so
      // deserializing without that context fails.
      if(!Serializer.HasContext("LIBRARYTASK")) {
        throw new System.Exception("The library step collection requires a parent library task context to deserialize.");
      }
      this.parent = (LibraryTask) Serializer.GetContext("LIBRARYTASK");
      this.dbConnection = this.parent.DBConnection;
      Serializer.AddContext("LIBRARYSTEPCOLLECTION",this);
      if(version < 2) {
        this.listSteps = Serializer.OldGetArrayListDirect<LibraryStep>();
      } else {
        this.listSteps = Serializer.GetListSequentially<LibraryStep>();
      }
      // The context is removed once the steps are read, so later objects in the same stream can't
      // attach to this collection.
      Serializer.RemoveContext("LIBRARYSTEPCOLLECTION");
    }

    public void Dispose() {
      this.dbConnection = null;
      this.parent = null;
      foreach(LibraryStep st in this.listSteps) {
        st.Dispose();
      }
      this.listSteps.Clear();
    }
  }

  public class LibraryTaskSerializationContext {
    public IRequestPassword PasswordHost;
    public TelleRa.DotNet.Database.DBConnection DBConnection;
    public LibraryTask TargetTask;
    internal bool SupressPasswordCheck;

    public LibraryTaskSerializationContext(LibraryTask TargetTask, Database.DBConnection DBConnection, IRequestPassword PasswordHost) {
      this.TargetTask = TargetTask;
      this.DBConnection = DBConnection;
      // When no connection is given, the target task's connection is used.
      if(this.DBConnection == null && TargetTask != null) {
        this.DBConnection = TargetTask.DBConnection;
      }
      this.PasswordHost = PasswordHost;
    }
  }

}
