using System.Collections.Generic;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// This little wrapper class is required for the advanced functions to be
	/// able to have access to client-only parts of the app such as GPS info,
	/// from within a workflow function.
	/// </summary>
	public class WindowsClientWorkflowEngine : IWorkflowEngineHost
	{
		Dictionary<string, MFFunctionInterface> additionalFunctions = new Dictionary<string, MFFunctionInterface>();

		public WindowsClientWorkflowEngine(ref List<string> LoadErrors)
		{
			// This should be done in the WorkflowClientEngine, but since it is like
			// adding a WorkflowLibraryFunction, which is a WindowsAPI-only object 
			// in its current form - we can't just do the "Add".  So now we just 
			// add this one type of WorkflowLibrary in here and add it to the
			// WorkflowDesignTimeEngine instance in the client.
			functionGPSViewTrackingMap GPSViewTrackingMap = new functionGPSViewTrackingMap();
			// The GPS map is registered first. A plugin that reports the same ID replaces it,
			// because the loop below assigns by index.
			additionalFunctions.Add(GPSViewTrackingMap.UniqueID, GPSViewTrackingMap);
			// Query External Source runs here too; it refuses itself where the advanced pack is not licensed.
			functionQueryExternalSource queryExternalSource = new functionQueryExternalSource();
			additionalFunctions.Add(queryExternalSource.UniqueID, queryExternalSource);
			
			// Load the additional functions, just for the client
			Dictionary<string, MFFunctionInterface> ClientFunctions =
				WorkflowDesignTimeEngine.LoadWorkflowPlugins(null, ref LoadErrors);
			// The lock guards the map against concurrent Execute and lookup calls.
			lock (additionalFunctions)
				foreach (string ID in ClientFunctions.Keys)
					additionalFunctions[ID] = ClientFunctions[ID];
		}
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecuteInfo)
		{
			lock (additionalFunctions)
				return additionalFunctions[ExecuteInfo.FunctionID].Execute(ExecuteInfo);
		}
		public string GetDisplayName(string FunctionID)
		{
			return additionalFunctions[FunctionID].DisplayName;
		}
		public List<string> GetLoadedFunctionIDs()
		{
			List<string> ReturnValue = new List<string>();
			lock (additionalFunctions)
				ReturnValue.AddRange(additionalFunctions.Keys);
			return ReturnValue;
		}
		public bool HasFunctionID(string FunctionID)
		{
			bool ReturnValue;
			lock (additionalFunctions)
				ReturnValue = additionalFunctions.ContainsKey(FunctionID);
			return ReturnValue;
		}
	}
}
