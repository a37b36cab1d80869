/*
 * Keeps the catalogue of workflow functions available while authoring and routes design-time calls
 * to them. Construction builds a runtime WorkflowEngine that uses this object as both its function
 * host and its debug host, then fills the catalogue with the built-in functions, the licensed
 * advanced and GPS sets, and plugin assemblies found in the Plugins folder under the documents
 * path. Configure and AutoCorrect look a function up by ID under a lock on the catalogue and hand
 * the workflow line to it. Execution requests from the runtime engine come back through the
 * IWorkflowEngineHost members. Debug callbacks go to whatever host SetDebugMode installed, with
 * default answers when none is set.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Devices;
using TelleRa.DotNet.Workflow.Built_In_Functions;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Licensing;

namespace TelleRa.DotNet.Workflow
{
	public class WorkflowDesignTimeEngine : IWorkflowEngineHost, IWorkflowEngineDebugHost
	{
		// Member Variables ----------------------------------------------------------
		private WorkflowEngine runtimeEngine;
		/// <summary>
		/// Catalogue keyed by each function's UniqueID; lookups by ID and reloads lock on this
		/// list.
		/// </summary>
		private MFSortedList<string, MFFunctionInterface> functions =
			new MFSortedList<string, MFFunctionInterface>();
		/// <summary>
		/// Optional debug host; while it is null the emulator members below answer with defaults.
		/// </summary>
		private IWorkflowEngineDebugHost debugger = null;

		// Constructor ---------------------------------------------------------------
		public WorkflowDesignTimeEngine(LicenseInfo LicenseInfo, ref List<string> LoadErrors)
		{
			// Setup the runtime engine
			runtimeEngine = new WorkflowEngine(this, this);
			// LoadFunctions is public and may run again later; it clears the catalogue before
			// refilling it.
			LoadFunctions(LicenseInfo, ref LoadErrors);
		}

		// Methods -------------------------------------------------------------------
		public string GetFunctionInfo(string FunctionID)
		{
			// Produces text such as "URL Operation (Category: Advanced), Author: TelleRa, Function
			// ID:" followed by the ID, or null for an ID not in the catalogue.
			lock (functions)
			{
				if (functions.ContainsKey(FunctionID))
				{
					MFFunctionInterface Function = functions[FunctionID];
					return GetDisplayName(FunctionID) +
						" (Category: " + Function.Category +
						"), Author: " + Function.Author +
						", Function ID:" + Function.UniqueID;
				}
				return null;
			}
		}
		public string GetDisplayName(string FunctionID)
		{
			// Goes through the runtime engine, which was given this object as its host.
			return runtimeEngine.GetDisplayName(FunctionID);
		}
		#region IWorkflowEngineHost
		bool IWorkflowEngineHost.HasFunctionID(string FunctionID)
		{
			lock (functions)
				return functions.ContainsKey(FunctionID);
		}
		WorkflowOperation IWorkflowEngineHost.Execute(WorkflowExecuteInfo ExecuteInfo)
		{
			MFFunctionInterface Function;
			// The lock covers only the lookup, so a long-running function does not block other
			// catalogue readers while it executes.
			lock (functions)
				Function = functions[ExecuteInfo.FunctionID];
			return Function.Execute(ExecuteInfo);
		}
		string IWorkflowEngineHost.GetDisplayName(string FunctionID)
		{
			lock (functions)
			{
				// An unknown ID yields readable text instead of an exception, so messages about
				// missing functions can still be built.
				try
				{
					return functions[FunctionID].DisplayName;
				}
				catch
				{
					return "Unknown Function.  (Funcion ID: " + FunctionID + ")";
				}
			}
		}
		#endregion
		#region IWorkflowEngineHost
		public bool HasFunctionID(string FunctionID)
		{
			return functions.ContainsKey(FunctionID);
		}
		public List<string> GetLoadedFunctionIDs()
		{
			// Returns a copy so callers can iterate without holding the catalogue lock.
			List<string> ReturnValue = new List<string>();
			lock (functions)
				foreach (MFFunctionInterface Function in functions.Values)
					ReturnValue.Add(Function.UniqueID);
			return ReturnValue;
		}
		#endregion
		// Design-Time Public Methods ------------------------------------------------
		public bool Configure(string FunctionID, TaskDesigner TaskDesigner, LibraryWorkflow Workflow, bool Validating)
		{
            try
            {
				// The handler is attached only for this call and removed in finally; removing it
				// with a new delegate instance works because delegates compare by target and
				// method.
				Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(this.Application_ThreadException);
				MFFunctionInterface Function;
				lock (functions)
				{
					if (!functions.ContainsKey(FunctionID))
					{
						// Two retired function IDs get their own explanation instead of the
						// generic not-installed message.
						if (FunctionID == "{E58F4C64-758F-4952-AF87-FD43B5DDD2CA}")
							throw new Exception("The View Enterprise Data function (Function ID {E58F4C64-758F-4952-AF87-FD43B5DDD2CA}) was replaced " +
								"in version 4.2 of TelleRa with the introduction of the multi-value grid step.  This workflow was deprecated starting with 5.0 and " +
								"has been offically removed in the 6 series.  Please remove this workflow and replace it with functionality using the current feature set " +
								"available.");
						if (FunctionID == "{EF013B99-682B-4a7d-A0D8-D840A0D67E8A}")
							throw new Exception("The Pick Enterprise Data From Tree function (Function ID {EF013B99-682B-4a7d-A0D8-D840A0D67E8A}) was deprecated " +
								"starting with 5.0.  Please remove this workflow function and replace it with functionality in the current feature set.");
						// Prefer the name recorded in the app's authoring attributes, falling back
						// to the raw ID when the app carries none.
						string UsedName = FunctionID;
						if (TaskDesigner.Task.Attributes.AuthoringAttributes != null)
							UsedName = TaskDesigner.Task.Attributes.AuthoringAttributes.GetUsedFunctionName(FunctionID);
						throw new Exception("The function with id " + UsedName + " is used on this app, but is not installed on this machine.  " +
							"Please remove this workflow line or install the function being used.");
					}
					Function = functions[FunctionID];
				}
				// The function can reach the designer through the workflow only during this call;
				// finally clears it again, even on failure.
				Workflow.TaskDesigner = TaskDesigner;
				try
				{
					// The function's own result is returned, for example false when its
					// configuration dialog is cancelled.
					return Function.Configure(Workflow, Validating);
				}
				catch (WorkflowValidationException e)
				{
					// Avoid stacking the function name
					throw new WorkflowValidationException(e.Source, e.WorkflowEvent, e.WorkflowLineNumber, Function.DisplayName + ": " + e.Message, e.Warning);
				}
				catch (Exception e)
				{
					// Other failures become a plain Exception whose message begins with the
					// display name, e.g. "URL Operation: " followed by the original message. A
					// WorkflowValidationException is instead rebuilt with the same source, event,
					// line and warning flag, so callers still receive that type.
					throw new Exception(Function.DisplayName + ": " + e.Message, e.InnerException);
				}
			}
			finally
			{
				Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(this.Application_ThreadException);
				Workflow.TaskDesigner = null;
			}
		}
        void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            throw e.Exception;
        }
		public void AutoCorrect(LibraryWorkflow Workflow, ChangeType ChangeType, object Source, object Target)
		{
			// Same lookup and not-installed message as Configure, but the ID and task come from
			// the workflow itself; the function is called outside the lock.
			MFFunctionInterface Function = null;
			lock (functions)
			{
				if (functions.ContainsKey(Workflow.FunctionID))
					Function = functions[Workflow.FunctionID];
				else
				{
					string UsedName = Workflow.FunctionID;
					if (Workflow.ParentTask.Attributes.AuthoringAttributes != null)
						UsedName = Workflow.ParentTask.Attributes.AuthoringAttributes.GetUsedFunctionName(Workflow.FunctionID);
					throw new Exception("The function with id " + UsedName + " is used on this app, but is not installed on this machine.  " +
						"Please remove this workflow line or install the function being used.");
				}
			}
			Function.AutoCorrect(ChangeType, Workflow, Source, Target);
		}

		/// <summary>
		/// Add a function to the engine
		/// </summary>
		private void Add(MFFunctionInterface Function)
		{
			// Duplicate IDs are ignored, so the first registration wins. Because LoadFunctions
			// adds the built-ins before the plugins, a plugin reusing a built-in's ID never
			// replaces it.
			if (!functions.ContainsKey(Function.UniqueID))
				functions.Add(Function.UniqueID, Function);
		}
		#region Load the supported library steps
		/// <summary>
		/// Load the built-in functions and the workflow plugins.
		/// </summary>
		public void LoadFunctions(LicenseInfo LicenseInfo, ref List<string> LoadErrors)
		{
			// We need to clear on our own because the use may have done a publish
			// after some alterations which would recall this step from within
			// the constructor - listing all the loaded steps twice.
			lock (functions)
			{
				if (functions.Count > 0)
					functions.Clear();

				// Add the base workflow functions (BASE)
				Add(new functionComment());
				Add(new functionSetStepValue());
				Add(new functionDateTimeOperation());
				Add(new functionMessageBox());
				Add(new functionAppOperation());
				Add(new functionChangeProperties());
				Add(new functionSystemOperation());
				Add(new functionLogMessage());
				Add(new functionExecuteFunction());
				Add(new functionIf());
				Add(new functionEndIf());
				Add(new functionElse());
				Add(new functionElseIf());
				Add(new functionStop());
				Add(new functionGotoIf());
				Add(new functionJumpToStep());
				Add(new functionCalculate());
				Add(new functionAutoPopulate());
				Add(new functionUpdateED());
				Add(new functionDeleteED());
				Add(new functionDBQuery());
				Add(new functionGridOperation());
				Add(new functionPopulateGrid());
				Add(new functionForEach());
				Add(new functionGotoForEach());
				Add(new functionForEachBreak());
				Add(new functionContinueForEach());

				// Add the advanced workflow functions (ADVANCED_WORKFLOW_PACK)
				if (LicenseInfo != null && LicenseInfo.IsFeatureAvailable(SKUS.AdvancedWorkflowPack))
				{
					// If a constructor throws, the functions already added stay and the rest of
					// this block is skipped; loading then continues with the GPS set.
					try
					{
						Add(new functionPrinting());
						Add(new functionFileOperation());
						Add(new functionLaunchExternalApp());
						Add(new functionURLOperation());
						Add(new functionQueryExternalSource());
						Add(new functionPlaySound());
						Add(new functionGetGPSInfo());
						Add(new functionSendRemoteAction());
						Add(new functionChangePhoto());
						Add(new functionCreateChart());
						Add(new functionSendEmail());
						Add(new functionCreatePdf());
						Add(new functionGetDeviceStatuses());
						Add(new functionEncryption());
					}
					catch { }
				}

				// The GPS Functions need more licenses than just the advanced pack
				if (LicenseInfo != null && LicenseInfo.IsFeatureAvailable(SKUS.GPSTracking))
				{
					// Same partial-load behaviour as the advanced block; a null LicenseInfo skips
					// both licensed sets.
					try
					{
						Add(new functionAddressLookup());
						Add(new functionGPSViewTrackingMap());
						Add(new functionGetMap());
					}
					catch { }
				}

				// Add the process function
				Add(new functionProcessNow());
				Add(new functionCheckForChanges());

				// Add the other functions
				Dictionary<string, MFFunctionInterface> CustomFunctions = LoadWorkflowPlugins(LicenseInfo, ref LoadErrors);
				// Plugins come last, so any plugin ID already in the catalogue is skipped by Add.
				foreach (string GUID in CustomFunctions.Keys)
					Add(CustomFunctions[GUID]);
			}
		}
		/// <summary>
		/// Load the available steps.
		/// </summary>
		public static Dictionary<string, MFFunctionInterface> LoadWorkflowPlugins(LicenseInfo LicenseInfo, ref List<string> LoadErrors)
		{
			Dictionary<string, MFFunctionInterface> FunctionLibraries = new Dictionary<string, MFFunctionInterface>();
			// Plain concatenation, so DocumentsPath must already end with a directory separator.
			string PluginsPath = Utility.DocumentsPath + "Plugins";

			// Find the assemblies
			string[] Files = null;
			try
			{
				if (!Directory.Exists(PluginsPath))
					Directory.CreateDirectory(PluginsPath);
				// Only file names starting with "MF" and ending in "Function.dll" are found here;
				// bundles ending in "Bundle.dll" are found next and merged in.
				Files = Directory.GetFiles(PluginsPath, "MF*Function.dll");
				string[] Bundles = Directory.GetFiles(PluginsPath, "MF*Bundle.dll");
				if (Bundles.Length > 0)
				{
					List<string> AllFiles = new List<string>();
					AllFiles.AddRange(Files);
					AllFiles.AddRange(Bundles);
					Files = AllFiles.ToArray();
				}
			}
			catch (Exception E)
			{
				// If the folder cannot be created or searched, the error is recorded when a list
				// was supplied. If the first search had already succeeded, the files it found are
				// still loaded; otherwise Files stays null and no plugins load.
				if (LoadErrors != null)
					LoadErrors.Add("Unable to load plugins.  Unexpected error searching for workflow functions: " + E.Message);
			}

			// Create instances of each worflow function
			if (Files != null && Files.Length > 0)
			{
				// Sort the array of strings by filename to make sure
				// the order is consistent - this is critical because
				// of the possibility function IDs will be replaced.
				// The order loaded must be stable from run to run.
				Array.Sort(Files);

				// Each file has its own try block, so a bad assembly is logged and the next file
				// is still tried.
				foreach (string File in Files)
				{
					try
					{
						Assembly FunctionAssembly = Assembly.LoadFrom(File);
						foreach (Type t in FunctionAssembly.GetTypes())
						{
							foreach (Type IFace in t.GetInterfaces())
							{
								// Matching by full name also accepts an interface of the same name
								// that was loaded from another copy of its assembly.
								if (IFace.FullName == typeof(MFFunctionInterface).FullName)
								{
									try
									{
										// Needs a public parameterless constructor; a failure here
										// is logged with the type name and the scan moves on.
										MFFunctionInterface Function = (MFFunctionInterface)Activator.CreateInstance(t);
										// An unlicensed instance is disposed and dropped, and
										// break ends this type's interface scan.
										if (!WindowsDeviceHost.IsPluginLicensed(LicenseInfo, Function, LoadErrors))
										{
											if (Function is IDisposable)
												((IDisposable)Function).Dispose();
											Function = null;
											break;
										}
										string UniqueID = Function.UniqueID;
										// Files are processed in sorted order, so the later file
										// wins. If MFAFunction.dll and MFBFunction.dll declare one
										// ID, the type from MFBFunction.dll is kept and one
										// replacement message is logged.
										if (FunctionLibraries.ContainsKey(UniqueID))
										{
											string OldFunction = UniqueID.ToString();
											try
											{
												OldFunction += " (" + FunctionLibraries[UniqueID].DisplayName + ")";
											}
											catch { OldFunction += " (Name Unavailable: Error while retrieving display name)"; }
											string NewFunction;
											try
											{
												NewFunction = Function.DisplayName;
											}
											catch { NewFunction = "(Name Unavailable: Error while retrieving display name)"; }
											LoadErrors.Add("Workflow function " + OldFunction + " being replaced with " + NewFunction + " from file \"" + File + "\" because it identified itself the same unique id.");
										}
										FunctionLibraries[UniqueID] = Function;
										// A type is registered at most once, however many
										// interfaces it has.
										break;
									}
									catch (Exception E)
									{
										if (LoadErrors != null)
											LoadErrors.Add("Unable to load workflow function \"" + File + "\".  Error when attempting to instaniate instance of type \"" + t.FullName + "\": " + E.Message);
									}
								}
							}
						}
					}
					catch (Exception E)
					{
						if (LoadErrors != null)
							LoadErrors.Add("Error when attempting to load reflection information from assembly \"" + File + "\": " + E.Message);
					}
				}
			}
			return FunctionLibraries;
		}
		#endregion

		public int Count
		{
			get
			{
				return functions.Count;
			}
		}
		public MFFunctionInterface this[int Index]
		{
			get
			{
				// Reads by position in the sorted list; use with Count to iterate.
				return functions.GetByIndex(Index);
			}
		}
		public MFFunctionInterface this[string FunctionID]
		{
			get
			{
				return functions[FunctionID];
			}
		}

		// Emulator Interface --------------------------------------------------------
		public WorkflowOperation BeforeLineRun(WorkflowExecuteInfo ExecuteInfo)
		{
			// Without a debugger there is no operation to return, so the caller gets null.
			if (debugger != null)
				return debugger.BeforeLineRun(ExecuteInfo);
			return null;
		}
		public void AfterLineRun(WorkflowExecuteInfo ExecuteInfo, string WithError)
		{
			if (debugger != null)
				debugger.AfterLineRun(ExecuteInfo, WithError);
		}
		public void UpdateStepDisplay(string RunningTaskID, string StepName)
		{
			if (debugger != null)
				debugger.UpdateStepDisplay(RunningTaskID, StepName);
		}
		public void WorkflowEnding(WorkflowExecuteInfo ExecuteInfo)
		{
			if (debugger != null)
				debugger.WorkflowEnding(ExecuteInfo);
		}
		public WorkflowOperation WorkflowError(WorkflowExecuteInfo ExecuteInfo, string ErrorMessage)
		{
			if (debugger != null)
				return debugger.WorkflowError(ExecuteInfo, ErrorMessage);
			return null;
		}
		public void WorkflowLog(string Message, bool Failure)
		{
			if (debugger != null)
				debugger.WorkflowLog(Message, Failure);
		}
		public void WorkflowStarting(WorkflowExecuteInfo ExecuteInfo)
		{
			if (debugger != null)
				debugger.WorkflowStarting(ExecuteInfo);
		}
		public bool ProcessServerWorkflow()
		{
			// Without a debugger, server workflow processing is allowed.
			if (debugger == null)
				return true;
			return debugger.ProcessServerWorkflow();
		}
		public bool KeepCheckpoint()
		{
			if (debugger == null)
				return true;
			return debugger.KeepCheckpoint();
		}
		public void ClientStarted()
		{
			if (debugger != null)
				debugger.ClientStarted();
		}
		public void SetDebugMode(IWorkflowEngineDebugHost WorkflowDebugInterface)
		{
			// Passing null ends debugging, and the defaults above apply again.
			debugger = WorkflowDebugInterface;
		}
		public bool IsDebugging
		{
			get
			{
				return (debugger != null);
			}
		}
	}
}
