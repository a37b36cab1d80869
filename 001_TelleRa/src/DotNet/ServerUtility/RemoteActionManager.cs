using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TelleRa.DotNet.Database;


namespace TelleRa.DotNet.ServerUtility
{
	public partial class RemoteActionManager
	{
		private unsafe TelleRa.ServerUtility.RemoteActionManager* remoteActionManager;

        /// <summary>
        /// Creates a new RemoteActionManager object with the needed database connection object
        /// </summary>
        /// <param name="DBConnection">Databse connection object</param>
        public RemoteActionManager(DBConnection DBConnection)
        {
			unsafe {
				// The native manager is built on the stack, then copied by value into unmanaged
				// memory so it outlives this constructor.
				TelleRa.ServerUtility.RemoteActionManager nativeManager = new TelleRa.ServerUtility.RemoteActionManager(DBConnection.conn);
				// AllocHGlobal memory is outside the GC and is not released anywhere in this
				// class.
				this.remoteActionManager = (TelleRa.ServerUtility.RemoteActionManager*)Marshal.AllocHGlobal(sizeof(TelleRa.ServerUtility.RemoteActionManager));
				*this.remoteActionManager = nativeManager;
			}
			// Keeps DBConnection reachable until its native connection has been handed to the
			// native manager.
			GC.KeepAlive(DBConnection);
        }
		/// <summary>
		/// Constructor to Create a Remote Action Manager without using connection details. You can use this to set up communication with the Device Monitor, Print Server and other external servers
		/// </summary>
		public RemoteActionManager()
		{
			unsafe {
				// Same stack-then-copy pattern as the connection constructor, without a database
				// connection.
				TelleRa.ServerUtility.RemoteActionManager nativeManager = new TelleRa.ServerUtility.RemoteActionManager();
				this.remoteActionManager = (TelleRa.ServerUtility.RemoteActionManager*)Marshal.AllocHGlobal(sizeof(TelleRa.ServerUtility.RemoteActionManager));
				*this.remoteActionManager = nativeManager;
			}
		}

        /// This to get the native object
		unsafe public TelleRa.ServerUtility.RemoteActionManager* GetRemoteActionManager()
		{
			// Returns the raw unmanaged pointer; it is only valid while this instance's allocation
			// exists.
			return this.remoteActionManager;
		}

		/// Initiate Server Transactions for users of an AutoSync List
		/// <param name="UserList">A List of Users seperated by semi colons, for example user1;user2;user3;%UserGroup1</param>
		public void ProcessAutoSyncList(string UserList)
		{
			// Builds one GetChanges action for every user or %group entry in the
			// semicolon-separated list.
			TelleRa.DotNet.DeviceMonitor.MFRemoteAction lMFRemoteAction = TelleRa.DotNet.DeviceMonitor.MFRemoteAction.CreateGetChangesAction(UserList);//Create a GetChanges Remote Action	
			ProcessActionOrMessage(lMFRemoteAction);//Process this Getchanges action
		}
	}


	/// The State of a Device used for proor allocation
	public class DeviceState
	{
		/// <summary>
		/// Plain field record; values are stored exactly as passed, with no validation or copying
		/// of strings.
		/// </summary>
		public Int64 LastUserID;
		public string UserLogin;
		public string DeviceID;
		public string DeviceName;
		public System.DateTime TimeLastMonitored;
		public DeviceMonitor.DeviceStatus LastStatus;
		public bool IsVirtualDevice;

		/// Constructor
		/// <param name="InLastUserID">The last used logged on to the device</param>
		///<param name="InUserLogin">The login of the last user</param>
		///<param name="InDeviceID">The devices Device ID</param>
		///<param name="InDeviceName">The devices Device Name</param>
		///<param name="InTimeLastMonitored">The time the changes were last monitored</param>
		///<param name="InLastStatus">The last status of the device</param>
		///<param name="InIsVirtualDevice">Whether the device is a virtual device/simulator</param>
		public DeviceState(Int64 InLastUserID, string InUserLogin, string InDeviceID, string InDeviceName, System.DateTime InTimeLastMonitored, DeviceMonitor.DeviceStatus InLastStatus, bool InIsVirtualDevice)
		{
			LastUserID = InLastUserID;
			UserLogin = InUserLogin;
			DeviceID = InDeviceID;
			DeviceName = InDeviceName;
			TimeLastMonitored = InTimeLastMonitored;
			LastStatus = InLastStatus;
			IsVirtualDevice = InIsVirtualDevice;
		}
	}

	/// Class encapsulating DeviceStatsCollection.
	public class DeviceStatsCollection
	{
		/// <summary>
		/// Private constructor, so instances come only from code inside this class.
		/// </summary>
		unsafe DeviceStatsCollection(TelleRa.ServerUtility.DeviceStatsCollection* NativeClass)
		{
			this.deviceStatsCollection = NativeClass;
		}
		private unsafe TelleRa.ServerUtility.DeviceStatsCollection* deviceStatsCollection;
	}
}
