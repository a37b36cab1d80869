using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// Contains stateful designtime information that isn't used at runtime at all
    /// to save time at deployment.  This information cannot be copied and shared
    /// simply by including a pointer to the object within the app.  It cannot be shared 
    /// because jumping or looping between steps causes it to
    /// be invalidated.
    /// 
    /// It can, however, be added/manipulated through the API's available to the 
    /// library step.
    /// </summary>
    public class AuthoringAttributes : MFISerialize, IDisposable
    {
        private LibraryTask parentTask;
        private Dictionary<string, UIGroupInfo> stepGroups = new Dictionary<string, UIGroupInfo>();
        private Dictionary<string, UIGroupInfo> workflowGroups = new Dictionary<string, UIGroupInfo>();
        private WorkflowAuthoringAttributes workflowAuthoringAttributes =
            new WorkflowAuthoringAttributes();

        /// <summary>
        /// List of functions used by this task.
        /// </summary>
        private Dictionary<string, string> usedFunctions = new Dictionary<string,string>();

        // this is a way to store the id (guid) with its name at the time of save.  this
        // is used so if the function is deleted before the next save, the name will still be
        // shown to the user.
        // id, name

        #region ctor

        /// <summary>
        /// This class is created by the LibraryTask object itself, no need for
        /// consumers to create the class.
        /// </summary>
        /// <param name="ParentTask"></param>
        internal AuthoringAttributes(LibraryTask ParentTask)
        {
            parentTask = ParentTask;
        }

        #endregion

        #region Step Groups

        public void AssignStepsToGroup(List<LibraryStep> Steps, string StepGroupName)
        {
            // An empty string is treated the same as null, meaning the steps end up ungrouped.
            if (StepGroupName == "")
            {
                StepGroupName = null;
            }

            // Only existing groups may be assigned; a null name skips this check because it means
            // "no group".
            if (StepGroupName != null &&
                stepGroups.ContainsKey(StepGroupName) == false)
            {
                throw new MFException(MFErrors.InvalidCollectionIndex,
                    "The group name specified is not a valid group.");
            }

            foreach (LibraryStep curStep in Steps)
            {
                // Steps already in the target group are left alone and raise no change
                // notification.
                if (curStep.Attributes.GroupName != StepGroupName)
                {
                    string oldGroupName = curStep.Attributes.GroupName;

                    curStep.Attributes.GroupName = StepGroupName;

                    // The old group name is passed so listeners can tell which group lost the
                    // step.
                    parentTask.OnStepChange(LibraryStepChange.GroupAssignmentChanged, curStep,
                        oldGroupName);
                }
            }

            // Reassignment may leave the previous group with no members, so it is pruned here.
            RemoveEmptyStepGroups();
        }

        public void UnassignStepsFromGroup(List<LibraryStep> Steps)
        {
            AssignStepsToGroup(Steps, null);
        }

        /// <summary>
        /// Will look for any step groups where no steps are assigned.
        /// </summary>
        public void RemoveEmptyStepGroups()
        {
            if (parentTask != null)
            {
                Dictionary<string, string> usedGroups = new Dictionary<string, string>();

                // find all the used groups, putting the id's into a hashtable
                foreach (LibraryStep curStep in parentTask.LibrarySteps)
                {
                    // Deleted steps do not keep a group alive, so a group whose only members are
                    // deleted steps is removed.
                    if (curStep.IsDeleted == false)
                    {
                        string groupName = curStep.Attributes.GroupName;

                        if (groupName != null && usedGroups.ContainsKey(groupName) == false)
                        {
                            usedGroups.Add(groupName, groupName);
                        }
                    }
                }

                // go through each used group id and get the group data for it
                List<string> removalList = new List<string>();

                foreach (string curGroupName in stepGroups.Keys)
                {
                    if (usedGroups.ContainsKey(curGroupName) == false)
                    {
                        removalList.Add(curGroupName);
                    }
                }

                // Removal happens in a second pass because the key collection cannot be changed
                // while it is being enumerated.
                foreach (string curRemoval in removalList)
                {
                    stepGroups.Remove(curRemoval);
                }

                // Ordinals are renumbered even when no group was removed.
                parentTask.LibrarySteps.RenumberOrdinals();
            }
        }

        /// <summary>
        /// Returns true if a step group with the given name already exists.
        /// </summary>
        /// <returns></returns>
        public bool HasStepGroup(string GroupName)
        {
            return stepGroups.ContainsKey(GroupName);
        }

        public UIGroupInfo CreateStepGroup(string DisplayName)
        {
            UIGroupInfo newGroup = new UIGroupInfo(DisplayName);

            // if the group name already exists, we tried to create a unique name based on a guid and it failed.
            if (stepGroups.ContainsKey(newGroup.GroupID))
            {
                throw new Exception(
                    "Group name GUID generated by .NET was not unique.  Please try again.  If the problem persists, please repair your .NET installation.");
            }

            stepGroups.Add(newGroup.GroupID, newGroup);

            return newGroup;
        }

        /// <summary>
        /// This function is for use in the step copy event.  If the given step is in a group
        /// that is unique to it, a copy of the group is made, given a new name and added to the 
        /// step groups table.
        /// </summary>
        /// <param name="StepToCopy"></param>
        internal UIGroupInfo CreateStepGroupCopy(LibraryStep StepToCopy)
        {
            if (StepToCopy.Attributes.GroupName == null)
            {
                return null;
            }

            UIGroupInfo retVal = null;

            // A group not found locally belongs to the step's source task, so it is copied there
            // through a serialize and deserialize round trip; a group already present is shared
            // instead of copied.
            if (stepGroups.ContainsKey(StepToCopy.Attributes.GroupName) == false)
            {
                UIGroupInfo srcGroup = StepToCopy.Parent.Parent.Attributes.AuthoringAttributes.
                    GetStepGroupInfo(StepToCopy.Attributes.GroupName);

                // we need to make a copy of this UI group info
                retVal = MFSerializer.Deserialize<UIGroupInfo>(MFSerializer.Serialize(srcGroup));

                // make sure the group is set to not be collapsed, because it will have no UI
                // children.
                retVal.Expanded = true;

                // The copy is keyed by its own GroupID, which is assumed to match the name the
                // copied step carries.
                stepGroups.Add(retVal.GroupID, retVal);
            }
            else
            {
                retVal = stepGroups[StepToCopy.Attributes.GroupName];
            }

            return retVal;
        }

        public void DeleteStepGroup(string GroupName)
        {
            if (parentTask != null)
            {
                if (stepGroups.ContainsKey(GroupName))
                {
                    // remove any steps that are in this group
                    List<LibraryStep> stepsInGroup = new List<LibraryStep>();

                    // Deleted steps are included here, unlike in RemoveEmptyStepGroups, so they
                    // are ungrouped as well.
                    foreach (LibraryStep curStep in parentTask.LibrarySteps)
                    {
                        if (curStep.Attributes.GroupName == GroupName)
                        {
                            stepsInGroup.Add(curStep);
                        }
                    }

                    // will unassign them
                    AssignStepsToGroup(stepsInGroup, null);

                    // and remove the group
                    stepGroups.Remove(GroupName);
                }
            }
        }

        public UIGroupInfo GetStepGroupInfo(string GroupName)
        {
            // Throws KeyNotFoundException for an unknown name; call HasStepGroup first when
            // unsure.
            return stepGroups[GroupName];
        }

        #endregion

        #region Function Usage
        /// <summary>
        /// Updates the internally maintained usedFunctions dictionary, mainly.
        /// Will be used to do name lookups and whatnot.
        /// </summary>
        /// <param name="FunctionsUsed"></param>
        public void UpdateFunctionUsage(Dictionary<string, string> FunctionsUsed,
            WorkflowDesignTimeEngine WorkflowEngine)
        {
            // hashtable with id to function name
            Dictionary<string, string> functionsUsed = new Dictionary<string, string>();

            // Only the keys of the argument are used; each name comes from the engine as it is
            // now, and the whole table is replaced rather than merged.
            foreach (string curID in FunctionsUsed.Keys)
            {
                functionsUsed.Add(curID, WorkflowEngine.GetFunctionInfo(curID));
            }

            usedFunctions = functionsUsed;
        }

        public void VerifyFunctionAvailability(WorkflowDesignTimeEngine WorkflowEngine)
        {
            string missingFunctionNames = null;

            // Names come from the stored table, so a function deleted since the last save is still
            // listed by the name it had then.
            foreach (string curID in usedFunctions.Keys)
            {
                if (WorkflowEngine.GetFunctionInfo(curID) == null)
                {
                    if (missingFunctionNames == null)
                    {
                        missingFunctionNames = "Missing workflow function(s):";
                    }

                    // With two missing functions the message is the header followed by each stored
                    // name on its own line.
                    missingFunctionNames += ("\r\n" + usedFunctions[curID]);
                }
            }

            if (missingFunctionNames != null)
            {
                throw new MFException(MFErrors.InvalidParameter,
                    missingFunctionNames + "\r\n\r\nPlease ensure the listed workflow functions " +
                    "are installed in your system in order to author or publish this app correctly.");
            }
        }

        public string GetUsedFunctionName(string FunctionID)
        {
            if (usedFunctions.ContainsKey(FunctionID))
            {
                return usedFunctions[FunctionID];
            }

            // Unknown IDs fall back to the ID itself so callers always get something to show.
            return FunctionID;
        }

        #endregion

        #region Workflow Attributes

        /// <summary>
        /// To be called when opening or reverting an app.  This will look for all events that
        /// use the .net workflow attributes implementation and "restore" them into the
        /// rest of the .net library workflow objects.
        /// </summary>
        /// <param name="RecordedAttributes"></param>
        internal void RestoreWorkflowAttributes(byte[] RecordedAttributes)
        {
            try
            {
                // deserialize it.

                MFSerializer serializer = new MFSerializer(RecordedAttributes, false);

                workflowAuthoringAttributes = new WorkflowAuthoringAttributes(serializer);

                List<string> keys = workflowAuthoringAttributes.GetStepNames();

                if (keys == null)
                {
                    return;
                }

                foreach (string stepName in keys)
                {
                    List<WorkflowEventType> eventTypes = workflowAuthoringAttributes.GetEventsForStep(stepName);

                    foreach (WorkflowEventType curEventType in eventTypes)
                    {
                        Dictionary<uint, WorkflowAuthoringAttribute> attrs =
                            workflowAuthoringAttributes.GetWorkflowAttributes(stepName, curEventType);

                        List<LibraryWorkflow> wf = null;

                        // An empty step name is the key used by recording for task-level events,
                        // so it maps back to the task workflow instead of a step.
                        if (stepName.Length == 0)
                        {
                            // look for a task event
                            wf = parentTask.Workflow.GetInExecuteOrder(curEventType);
                        }
                        else if (parentTask.LibrarySteps.HasStepName(stepName))
                        {
                            // look for a step event
                            wf = parentTask.LibrarySteps[stepName].LibraryWorkflow.GetInExecuteOrder(curEventType);
                        }

                        if (wf != null)
                        {
                            uint count = Convert.ToUInt32(wf.Count);

                            // Stored indexes are positions in execute order at save time; any
                            // index at or beyond the current workflow count is skipped, so a
                            // shortened workflow just loses the extra attributes.
                            foreach (uint curIndex in attrs.Keys)
                            {
                                if (curIndex < count)
                                {
                                    wf[Convert.ToInt32(curIndex)].RestoreAuthoringAttributes(
                                        attrs[curIndex]);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // if there were any errors, we will just have the blank object
                // to work with.
                if (workflowAuthoringAttributes == null)
                {
                    workflowAuthoringAttributes = new WorkflowAuthoringAttributes();
                }
            }
        }

        /// <summary>
        /// To be called during an ye-old save operation.  Will look through all events in the library task, generate
        /// attributes for each and store it.  Returns serialized version of attributes.
        /// </summary>
        internal byte[] RecordWorkflowAttributes()
        {
            workflowAuthoringAttributes = new WorkflowAuthoringAttributes();

            Dictionary<WorkflowEventType, int> eventsUsed = parentTask.Workflow.GetEventsUsed();

            List<LibraryWorkflow> wf;
            foreach (WorkflowEventType curEvent in eventsUsed.Keys)
            {
                wf = parentTask.Workflow.GetInExecuteOrder(curEvent);
                RecordWorkflowAttribute(wf, "");
            }

            Dictionary<WorkflowEventType, int> stepEvents;
            foreach (LibraryStep curStep in parentTask.LibrarySteps)
            {
                stepEvents = curStep.LibraryWorkflow.GetEventsUsed();
                foreach (WorkflowEventType curEvent in stepEvents.Keys)
                {
                    wf = curStep.LibraryWorkflow.GetInExecuteOrder(curEvent);
                    RecordWorkflowAttribute(wf, curStep.StepName);
                }
            }

            MFSerializer serializer = new MFSerializer(false, true);
            workflowAuthoringAttributes.Serialize(serializer);
            return serializer.Close();
        }

        private void RecordWorkflowAttribute(List<LibraryWorkflow> Workflow, string StepName)
        {
            int wfCount = Workflow.Count;

            if (wfCount == 0)
            {
                return;
            }

            // All entries come from one event's execute-order list, so the first item's type
            // stands for the whole list.
            WorkflowEventType evType = Workflow[0].WorkflowType;

            // The loop index, not a counter of recorded items, is stored, so a workflow with no
            // attributes at position 1 still keeps position 2 as index 2 for the restore step.
            for (int i = 0; i < wfCount; i++)
            {
                WorkflowAuthoringAttribute attrib = Workflow[i].AuthoringAttributes;
                if (attrib != null)
                {
                    workflowAuthoringAttributes.AddAttribute(StepName, evType,
                        System.Convert.ToUInt32(i), attrib);
                }
            }
        }

        /// <summary>
        /// This method can be used to get the workflow authoring attributes for this app
        /// in the form of an object.  This is more convenient.
        /// </summary>
        /// <returns></returns>
        public WorkflowAuthoringAttributes GetWorkflowAuthoringAttributes()
        {
            return workflowAuthoringAttributes;
        }

        #endregion

        #region MFISerialize Members

        public void Serialize(MFSerializer Serializer)
        {
            // Empty groups are dropped before writing so the saved group table only holds groups
            // some non-deleted step still uses.
            RemoveEmptyStepGroups();

            // 2 - used functions
            // 3 - contains workflow attributes
            Serializer.PushByte(3);

            Serializer.PushInt32(stepGroups.Keys.Count);
            foreach (string curKey in stepGroups.Keys)
            {
                stepGroups[curKey].Serialize(Serializer);
            }

            Serializer.PushInt32(workflowGroups.Count);
            foreach (string curKey in workflowGroups.Keys)
            {
                workflowGroups[curKey].Serialize(Serializer);
            }

            Serializer.PushInt32(usedFunctions.Count);
            foreach (string curKey in usedFunctions.Keys)
            {
                Serializer.PushString(curKey);
                Serializer.PushString(usedFunctions[curKey]);
            }

            // record this now
            byte[] attrs = RecordWorkflowAttributes();
            Serializer.PushBytes(attrs);
        }

        internal AuthoringAttributes(MFSerializer Serializer)
        {
            // The version byte gates what follows: below 2 there is no used-function table, below
            // 3 no workflow attribute blob, so older saved data still reads with those sections
            // left empty.
            byte version = Serializer.GetByte();

            // The owning task must be supplied as serializer context, since steps and workflows
            // are looked up through it during restore.
            if (Serializer.HasContext("LIBRARYTASK") == true)
            {
                parentTask = (LibraryTask)Serializer.GetContext("LIBRARYTASK");
            }
            else
            {
                throw new Exception("Library task context is required to deserialize authoring attributes.");
            }

            int numStepGroups = Serializer.GetInt32();

            for (int i = 0; i < numStepGroups; i++)
            {
                UIGroupInfo item = new UIGroupInfo(Serializer);
                // Duplicate group IDs in the data would make Add throw and abort loading.
                stepGroups.Add(item.GroupID, item);
            }


            int numWorkflowGroups = Serializer.GetInt32();

            for (int i = 0; i < numWorkflowGroups; i++)
            {
                UIGroupInfo item = new UIGroupInfo(Serializer);
                workflowGroups.Add(item.GroupID, item);
            }

            usedFunctions = new Dictionary<string, string>();
            if (version >= 2)
            {
                int ufCount = Serializer.GetInt32();

                for (int i = 0; i < ufCount; i++)
                {
                    // Argument order is evaluated left to right, so the first string read is the
                    // ID and the second the name, matching Serialize.
                    usedFunctions.Add(Serializer.GetString(), Serializer.GetString());
                }
            }

            if (version >= 3)
            {
                byte[] attrs = Serializer.GetBytes();

                if (parentTask != null)
                {
                    RestoreWorkflowAttributes(attrs);
                }
            }
            else
            {
                // blank attributes
                workflowAuthoringAttributes = new TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttributes();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The parent task reference is dropped; later calls that need it either skip their
            // work or fail.
            parentTask = null;

            stepGroups.Clear();

            workflowGroups.Clear();

            usedFunctions.Clear();
        }

        #endregion
    }
}
