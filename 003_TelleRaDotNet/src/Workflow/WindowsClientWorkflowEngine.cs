using System.Collections.Generic;
using TelleRa.DotNet.Licensing;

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
		// The licensed pack (SKU) that a function of one needs, by function ID.
		Dictionary<string, string> packs = new Dictionary<string, string>();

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
			// The other functions the designer offers; those of a pack are refused in Execute where it is not licensed,
			// but Query External Source refuses itself where the advanced pack is not licensed.
			Add(null, new functionQueryExternalSource(), new functionProcessNow(), new functionCheckForChanges());
			Add(SKUS.AdvancedWorkflowPack, new functionFileOperation(), new functionLaunchExternalApp(), new functionURLOperation(), new functionGetGPSInfo(), new functionSendRemoteAction(),
				new functionChangePhoto(), new functionCreateChart(), new functionSendEmail(), new functionGetDeviceStatuses(), new functionEncryption());
			Add(SKUS.GPSTracking, new functionAddressLookup(), new functionGetMap());
			
			// Load the additional functions, just for the client
			Dictionary<string, MFFunctionInterface> ClientFunctions =
				WorkflowDesignTimeEngine.LoadWorkflowPlugins(null, ref LoadErrors);
			// The lock guards the map against concurrent Execute and lookup calls.
			lock (additionalFunctions)
				foreach (string ID in ClientFunctions.Keys)
					additionalFunctions[ID] = ClientFunctions[ID];
		}
		void Add(string Pack, params MFFunctionInterface[] Functions)
		{
			foreach (MFFunctionInterface function in Functions)
			{
				additionalFunctions.Add(function.UniqueID, function);
				if (Pack != null)
					packs.Add(function.UniqueID, Pack);
			}
		}
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecuteInfo)
		{
			string pack;
			if (packs.TryGetValue(ExecuteInfo.FunctionID, out pack) && !ExecuteInfo.LicenseInfo.IsFeatureAvailable(pack))
				throw new WorkflowException("The " + GetDisplayName(ExecuteInfo.FunctionID) + " workflow cannot be used because you're not licensed for the " +
					(pack == SKUS.GPSTracking ? "Advanced GPS Pack." : "Advanced Workflow Pack."), true);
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
