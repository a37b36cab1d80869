/*
 * Keeps authoring attributes for workflow lines in three nested maps: step name, then event type,
 * then line index. AddAttribute builds inner maps on demand and is also how the deserializing
 * constructor refills them. Serialize writes a version byte and, at each level, a count followed
 * by the entries, so the reader knows how many to read. The getters return copies of keys or line
 * maps, not the stored maps. A native pointer is freed once by Dispose or the finalizer.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.AppRuntime
{
     /// <summary>
     /// The authoring attributes of the workflow lines of an app, by step name ("" for the app's
     /// own events), event and line position in execute order.
     /// </summary>
     public class WorkflowAuthoringAttributes : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attributes released in DisposeMFNativeObjects.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.WorkflowAuthoringAttributes* wfAttributes;
          /// <summary>
          /// Step names use the default comparer, so "Qty" and "qty" are different keys here,
          /// unlike the case-insensitive step values of Resultset.
          /// </summary>
          private Dictionary<string, Dictionary<WorkflowEventType, Dictionary<uint, WorkflowAuthoringAttribute>>> attributes =
               new Dictionary<string, Dictionary<WorkflowEventType, Dictionary<uint, WorkflowAuthoringAttribute>>>();

          public WorkflowAuthoringAttributes()
          {
          }

          public void AddAttribute(string StepName, WorkflowEventType EventType, uint Index, WorkflowAuthoringAttribute Attribute)
          {
               // Missing step or event maps are created on first use, so callers never create
               // them.
               if (!attributes.ContainsKey(StepName))
                    attributes[StepName] = new Dictionary<WorkflowEventType, Dictionary<uint, WorkflowAuthoringAttribute>>();
               if (!attributes[StepName].ContainsKey(EventType))
                    attributes[StepName][EventType] = new Dictionary<uint, WorkflowAuthoringAttribute>();
               // Adding again for the same step, event and index replaces the earlier attribute.
               attributes[StepName][EventType][Index] = Attribute;
          }

          public List<string> GetStepNames()
          {
               // A new list in dictionary enumeration order; changing it does not change the
               // stored steps.
               return new List<string>(attributes.Keys);
          }

          /// <summary>
          /// The events of the step that have attributes, or null when it has none.
          /// </summary>
          public List<WorkflowEventType> GetEventsForStep(string StepName)
          {
               // Null marks a step with no attributes; a step that exists always has at least one
               // event, since AddAttribute creates both levels together.
               return attributes.ContainsKey(StepName) ? new List<WorkflowEventType>(attributes[StepName].Keys) : null;
          }

          /// <summary>
          /// The attributes of an event's lines by position, or null when it has none.
          /// </summary>
          public Dictionary<uint, WorkflowAuthoringAttribute> GetWorkflowAttributes(string StepName, WorkflowEventType EventType)
          {
               if (!attributes.ContainsKey(StepName) || !attributes[StepName].ContainsKey(EventType))
                    return null;
               // A copy of the line map: adding or removing entries does not touch the stored one,
               // though the attribute objects themselves are shared.
               return new Dictionary<uint, WorkflowAuthoringAttribute>(attributes[StepName][EventType]);
          }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);  //Version
               // Each level writes its count before its entries, so the reader knows how many to
               // read.
               Serializer.PushInt32(attributes.Count);
               foreach (KeyValuePair<string, Dictionary<WorkflowEventType, Dictionary<uint, WorkflowAuthoringAttribute>>> step in attributes)
               {
                    Serializer.PushString(step.Key);
                    Serializer.PushInt32(step.Value.Count);
                    foreach (KeyValuePair<WorkflowEventType, Dictionary<uint, WorkflowAuthoringAttribute>> workflowEvent in step.Value)
                    {
                         // The event type travels as its Int32 value and is cast back in the
                         // constructor.
                         Serializer.PushInt32((int)workflowEvent.Key);
                         Serializer.PushInt32(workflowEvent.Value.Count);
                         foreach (KeyValuePair<uint, WorkflowAuthoringAttribute> line in workflowEvent.Value)
                         {
                              // The uint index is cast to Int32 and back, which restores every
                              // uint value, including those above Int32.MaxValue.
                              Serializer.PushInt32((int)line.Key);
                              Serializer.PushObject(line.Value);
                         }
                    }
               }
          }

          /// <summary>
          /// Public, unlike the internal deserializing constructors of the other attribute classes.
          /// </summary>
          public WorkflowAuthoringAttributes(MFSerializer Serializer)
          {
               byte version = Serializer.GetByte();
               int steps = Serializer.GetInt32();
               for (int i = 0; i < steps; i++)
               {
                    string stepName = Serializer.GetString();
                    int events = Serializer.GetInt32();
                    for (int j = 0; j < events; j++)
                    {
                         WorkflowEventType eventType = (WorkflowEventType)Serializer.GetInt32();
                         int lines = Serializer.GetInt32();
                         for (int k = 0; k < lines; k++)
                         {
                              uint index = (uint)Serializer.GetInt32();
                              // Going through AddAttribute rebuilds the nested maps; a repeated
                              // step, event and index in the data keeps the last attribute read.
                              AddAttribute(stepName, eventType, index, Serializer.GetObject<WorkflowAuthoringAttribute>());
                         }
                    }
               }
          }

          ~WorkflowAuthoringAttributes()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native WorkflowAuthoringAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               // After Destroy and Dispose the field is null, so repeated calls do nothing.
               if (wfAttributes != null)
               {
                    NativeHelper.Destroy_WorkflowAuthoringAttributes(wfAttributes);
                    NativeHelper.Dispose_WorkflowAuthoringAttributes(wfAttributes);
                    wfAttributes = null;
               }
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
