/*
 * Collects what one library task refers to: database objects with their columns, steps, other
 * tasks, and workflows with a count per step and event type. Objects, columns and steps are kept
 * only after the task's connection or step list confirms them, and repeats are ignored.
 * AddReferences merges another instance built for the same task and sums its workflow counts.
 * AddStepReferences also files that instance under a step name, or the task marker, so later
 * queries can tell which step refers to a given step or object. Dispose empties every nested
 * dictionary and disposes the filed instances; the finalizer calls it too.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Authoring
{
    public class TaskReferences : IDisposable
    {
        /// <summary>
        /// Object name to its referenced columns; each inner dictionary maps a column name to
        /// itself and serves only as a set.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> objects;
        private Dictionary<string, string> steps;
        private Dictionary<string, string> tasks;
        /// <summary>
        /// Function ID, then step name (or the TaskReference marker), then event type, to the
        /// number of times that workflow was added.
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<WorkflowEventType, int>>> workflows;
        /// <summary>
        /// Per-step instances filled only by AddStepReferences; each one is required to have no
        /// filed instances of its own.
        /// </summary>
        private Dictionary<string, TaskReferences> references;
        private LibraryTask task;

        /// <summary>
        /// Marker key used in place of a step name when a workflow or reference set belongs to the
        /// task itself rather than to one of its steps.
        /// </summary>
        public static string TaskReference
        {
            get { return "{{{TASK}}}"; }
        }

        /// <summary>
        /// The constructor takes the task and sets it internally - to allow accessing task elements
        /// </summary>
        /// <param name="Task"></param>
        public TaskReferences(LibraryTask Task)
        {
            // Every later check reads the task's DBConnection or LibrarySteps, so a null task is
            // rejected here.
            if (Task == null) throw new Exception("The task cannot be null.");
            objects = new Dictionary<string, Dictionary<string, string>>();
            steps = new Dictionary<string, string>();
            tasks = new Dictionary<string, string>();
            workflows = new Dictionary<string, Dictionary<string, Dictionary<WorkflowEventType, int>>>();
            references = new Dictionary<string, TaskReferences>();
            task = Task;
        }

        public void AddObject(string ObjectName)
        {
            // Null names and names the task's connection does not report are dropped silently; a
            // repeat keeps the existing entry and its columns.
            if (ObjectName == null || !task.DBConnection.HasObject(ObjectName)) return;
            if (!objects.ContainsKey(ObjectName)) objects.Add(ObjectName,new Dictionary<string,string>());
        }

        public void AddColumn(string ObjectName, string ColumnName)
        {
            if (ObjectName == null) return;
            // The object is registered first; if the connection rejected it, the next check drops
            // the column as well.
            AddObject(ObjectName);
            if (!objects.ContainsKey(ObjectName)) return;
            if (ColumnName == null || !task.DBConnection.HasColumn(ObjectName, ColumnName)) return;
            if (!objects[ObjectName].ContainsKey(ColumnName)) objects[ObjectName].Add(ColumnName, ColumnName);
        }

        public void AddColumns(string ObjectName, List<string> ColumnList)
        {
            foreach (string Column in ColumnList) AddColumn(ObjectName, Column);
        }

        public void AddStep(string StepName)
        {
            if (StepName == null) return; // bad input
            //Evaluate the step name and see if it has a valid pattern
            if (Utility.IsStep(StepName)) StepName = Utility.ConvertStepName(StepName);
            // After a name matching the step pattern has been converted, it must still exist in
            // the task's steps or it is dropped.
            if (!task.LibrarySteps.HasStepName(StepName)) return; // bad input
            if (!steps.ContainsKey(StepName)) steps.Add(StepName, StepName);
        }

        public void AddSteps(string[] StepList)
        {
            foreach (string Step in StepList) AddStep(Step);
        }

        public void AddCriteria(MFCriteria Criteria)
        {
            AddObject(Criteria.ObjectName);
            // Custom criteria register only their object, not columns; otherwise columns at
            // indexes 0 to Count-1 are added. Step references are added in both cases.
            if (!Criteria.IsCustom) for (uint i = Criteria.Count, j = 0; j < i; j++) AddColumn(Criteria.ObjectName, Criteria.GetColumnName(j));
            AddSteps(Criteria.GetStepReferences().ToArray());
        }

        public void AddTask(string TaskName)
        {
            // A task never records itself; other names are stored without checking that such a
            // task exists.
            if (TaskName == null || task.Name == TaskName) return; // Bad data
            if (!tasks.ContainsKey(TaskName)) tasks.Add(TaskName, TaskName);
        }

        public void AddWorkflowUsed(LibraryWorkflow Workflow)
        {
            string StepName = TaskReferences.TaskReference;
            if (Workflow == null) return; // Bad data
            // A workflow whose parent's parent is a LibraryStep is counted under that step's name,
            // which must exist in the task; any other workflow is counted under the TaskReference
            // marker.
            if (Workflow.Parent.Parent is LibraryStep)
            {
                StepName = ((LibraryStep)Workflow.Parent.Parent).StepName;
                if (!task.LibrarySteps.HasStepName(StepName)) return; // Bad data
            }
            if (!workflows.ContainsKey(Workflow.FunctionID)) workflows.Add(Workflow.FunctionID,
                new Dictionary<string, Dictionary<WorkflowEventType, int>>());
            Dictionary<string, Dictionary<WorkflowEventType, int>> StepEntries = workflows[Workflow.FunctionID];
            if (!StepEntries.ContainsKey(StepName)) StepEntries.Add(StepName, new Dictionary<WorkflowEventType, int>());
            // The first add for a step and event type stores 1, and each later add increments it,
            // so adding the same workflow twice leaves 2.
            if (!StepEntries[StepName].ContainsKey(Workflow.WorkflowType)) StepEntries[StepName].Add(Workflow.WorkflowType, 1);
            else StepEntries[StepName][Workflow.WorkflowType]++;
        }

        public void AddReferences(TaskReferences References)
        {
            // The other set must belong to the same task object, compared by reference; null also
            // throws.
            if (References == null || References.task != task) throw new Exception("The two sets of references do not come from the same task");
            List<string> list, list2;
            if (References.objects.Count > 0) // We have objects to merge
            {
                list = References.GetObjectsReferenced();
                foreach (string Object in list)
                {
                    // Objects and columns go back through AddObject and AddColumn, so they are
                    // checked against the connection again and merge with existing entries.
                    AddObject(Object);
                    list2 = References.GetColumnsReferenced(Object);
                    foreach (string Column in list2) AddColumn(Object, Column);
                }
            }
            if (References.steps.Count > 0) // We have steps to merge
            {
                list = References.GetStepsReferenced();
                foreach (string Step in list) AddStep(Step);
            }
            if (References.tasks.Count > 0) // We have tasks to merge
            {
                list = References.GetTasksReferenced();
                foreach (string TaskName in list) AddTask(TaskName);
            }
            if (References.workflows.Count > 0) // We have workflows to merge
            {
                Dictionary<string, Dictionary<WorkflowEventType, int>> DictA;
                Dictionary<WorkflowEventType, int> DictB, DictC;
                list = References.GetWorkflowsUsed();
                foreach (string FunctionID in list)
                {
                    // Unlike AddWorkflowUsed, this merge does not check step names; it creates
                    // missing levels and adds counts.
                    if (!workflows.ContainsKey(FunctionID)) // Need to add the ID reference
                    {
                        DictA = new Dictionary<string, Dictionary<WorkflowEventType, int>>();
                        workflows.Add(FunctionID, DictA);
                    }
                    else DictA = workflows[FunctionID];
                    list2 = References.GetStepsUsedForWorkflow(FunctionID);
                    foreach (string Step in list2)
                    {
                        if (!DictA.ContainsKey(Step)) // Need to add the step reference to the workflow
                        {
                            DictB = new Dictionary<WorkflowEventType, int>();
                            DictA.Add(Step, DictB);
                        }
                        else DictB = DictA[Step];
                        // Read straight from the other instance's dictionary. If this instance has
                        // 2 for an event type under step S and the other has 3, the result is 5.
                        DictC = References.workflows[FunctionID][Step];
                        foreach (WorkflowEventType EventType in DictC.Keys)
                        {
                            if (!DictB.ContainsKey(EventType)) DictB.Add(EventType, DictC[EventType]);
                            else DictB[EventType] += DictC[EventType];
                        }
                    }
                }
            }
        }

        public void AddStepReferences(LibraryStep ReferencedStep, TaskReferences References)
        {
            // An empty set is neither merged nor filed, so GetReferences returns null for that
            // step afterwards.
            if (!References.HasReferences) return; // No references to merge
            // Only one level of filing is allowed, so the per-step queries never need to recurse.
            if (References.references.Count > 0) throw new Exception("The references provided already contains a reference list.");
            string StepName = ReferencedStep == null ? TaskReferences.TaskReference : ReferencedStep.StepName;
            // Each step name, or the task marker for a null step, can be filed once. The check
            // runs before merging, so a rejected call leaves this instance unchanged.
            if (references.ContainsKey(StepName)) throw new Exception("A reference to the step or app has already been merged");
            // Merging first fills the combined sets used by the Contains methods. Filing then
            // keeps the per-step view, and this instance's Dispose later disposes the filed set.
            AddReferences(References); // We can then merge the references together so we can quickly scan references by task type
            references.Add(StepName, References); // We add the reference so we have speciicity
        }

        public bool HasReferences
        {
            // True as soon as any one of the four kinds has an entry; filed per-step instances are
            // not counted.
            get { return objects.Count > 0 || steps.Count > 0 || tasks.Count > 0 || workflows.Count > 0; }
        }

        public bool ContainsReferenceToStep(string StepName)
        {
            return steps.ContainsKey(StepName);
        }

        public bool ContainsReferenceToObject(string ObjectName)
        {
            return objects.ContainsKey(ObjectName);
        }

        public List<string> GetObjectsReferenced()
        {
            // A new list is built, so callers may change it without touching the stored keys.
            List<string> Result = new List<string>();
            foreach (string Entry in objects.Keys) Result.Add(Entry);
            return Result;
        }

        public List<string> GetColumnsReferenced(string ObjectName)
        {
            // An unknown object gives null, whereas GetStepsUsedForWorkflow gives an empty list;
            // AddReferences only passes keys it has just read, so it never receives null here.
            if (!objects.ContainsKey(ObjectName)) return null;
            Dictionary<string, string> Columns = objects[ObjectName];
            List<string> Result = new List<string>();
            foreach (string Entry in Columns.Keys) Result.Add(Entry);
            return Result;
        }

        public List<string> GetStepsReferenced()
        {
            List<string> Result = new List<string>();
            foreach (string Entry in steps.Keys) Result.Add(Entry);
            return Result;
        }

        public List<string> GetTasksReferenced()
        {
            List<string> Result = new List<string>();
            foreach (string Entry in tasks.Keys) Result.Add(Entry);
            return Result;
        }

        public List<string> GetWorkflowsUsed()
        {
            List<string> Result = new List<string>();
            foreach (string Entry in workflows.Keys) Result.Add(Entry);
            return Result;
        }

        public List<string> GetStepsUsedForWorkflow(string FunctionID)
        {
            List<string> Result = new List<string>();
            if (!workflows.ContainsKey(FunctionID)) return Result;
            Dictionary<string, Dictionary<WorkflowEventType, int>> StepList = workflows[FunctionID];
            foreach (string Entry in StepList.Keys) Result.Add(Entry);
            return Result;
        }

        public int GetWorkflowUseCount(string FunctionID, string StepName, WorkflowEventType EventType)
        {
            int Result = 0;
            if (!workflows.ContainsKey(FunctionID)) return Result; // Not in this task
            Dictionary<string, Dictionary<WorkflowEventType, int>> StepEntries = workflows[FunctionID];
            // A null step sums across every step recorded for the workflow, including the
            // TaskReference marker entry.
            if (StepName == null) // Need to take all the available steps
            {
                foreach (Dictionary<WorkflowEventType, int> Entry in StepEntries.Values) Result += GetWorkflowCount(Entry, EventType);
            }
            else
            {
                if (!StepEntries.ContainsKey(StepName)) return Result;
                Result = GetWorkflowCount(StepEntries[StepName], EventType);
            }
            return Result;
        }

        private int GetWorkflowCount(Dictionary<WorkflowEventType, int> Entry, WorkflowEventType EventType)
        {
            int Result = 0;
            // WorkflowEventType.AnyEvent sums every event type recorded for the step.
            if (EventType == WorkflowEventType.AnyEvent)
            {
                // AnyEvent adds up every event type recorded for the step.
                foreach (int A in Entry.Values) Result += A;
            }
            else
            {
                int Count;
                // An event type never recorded for the step adds nothing, so the count stays 0.
                if (Entry.TryGetValue(EventType, out Count)) Result += Count;
            }
            return Result;
        }

        public TaskReferences GetReferences(string StepName)
        {
            // Returns only sets filed through AddStepReferences; steps merged by AddReferences
            // alone give null.
            if (references.ContainsKey(StepName)) return references[StepName];
            else return null;
        }

        public List<string> GetReferencesToStep(string StepName)
        {
            List<string> Result = new List<string>();
            // Only the filed per-step sets are scanned, not this instance's combined sets; the
            // result holds step names or the TaskReference marker.
            foreach (string ReferencingStep in references.Keys) if (references[ReferencingStep].ContainsReferenceToStep(StepName)) Result.Add(ReferencingStep);
            return Result;
        }

        public List<string> GetReferencesToObject(string ObjectName)
        {
            List<string> Result = new List<string>();
            foreach (string ReferencingStep in references.Keys) if (references[ReferencingStep].ContainsReferenceToObject(ObjectName)) Result.Add(ReferencingStep);
            return Result;
        }

        #region Destructors
        /// <summary>
        /// The finalizer calls the same Dispose, which also disposes the filed instances.
        /// </summary>
        ~TaskReferences() { Dispose(); }

        /// <summary>
        /// Dispose the object that was instantiated
        /// </summary>
        public void Dispose()
        {
            // Each collection is null-checked and then nulled, so a second call does nothing
            // further; any exception is swallowed.
            try
            {
                task = null;

                if (objects != null)
                {
                    foreach (Dictionary<string, string> Entry in objects.Values)
                    {
                        Entry.Clear();
                    }
                    objects.Clear();
                    objects = null;
                }
                if (steps != null)
                {
                    steps.Clear();
                    steps = null;
                }
                if (tasks != null)
                {
                    tasks.Clear();
                    tasks = null;
                }
                if (workflows != null)
                {
                    foreach (Dictionary<string, Dictionary<WorkflowEventType, int>> Entry in workflows.Values)
                    {
                        foreach (Dictionary<WorkflowEventType, int> OtherEntry in Entry.Values) OtherEntry.Clear();
                        Entry.Clear();
                    }
                    workflows.Clear();
                    workflows = null;
                }
                if (references != null)
                {
                    // Filed instances are disposed along with this one, so they must not be used
                    // after this instance is disposed.
                    foreach (TaskReferences Entry in references.Values) Entry.Dispose();
                    references.Clear();
                    references = null;
                }
            }
            catch { }
        }
        #endregion
    }
}
