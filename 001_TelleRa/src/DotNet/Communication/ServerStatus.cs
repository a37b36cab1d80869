/*
 * Describes a server's state: whether it runs, its version and bitness, the secondary servers that
 * answered it, update progress, recent error count and further text. It round-trips through
 * MFSerializer. The public constructor records the bitness of the process that builds the status.
 * Deserialization restores whatever bitness was sent, which lets a receiver learn the sender's.
 * Lists are copied on the way in and out. A native pointer is released once by Dispose or the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Communication
{
     /// <summary>
     /// Wraps a native server status and frees it on disposal or finalization.
     /// </summary>
     /// <summary>
     /// How a server is: running or not, its version and bitness, the secondary servers that
     /// answered it, its updates, recent errors, and any further text.
     /// </summary>
     public class ServerStatus : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native status freed in DisposeMFNativeObjects.
          /// </summary>
          unsafe TelleRa.Communication.ServerStatus* serverStatus;
          private bool isRunning;
          private string serverVersion;
          private bool is64Bit;
          private List<long> secondaryServers;
          private bool updatesPending;
          private bool downloadingUpdates;
          private int recentErrorsCount;
          private string additionalInformation;

          public ServerStatus(bool IsRunning, string ServerVersion, List<long> SecondaryServers, bool UpdatesPending, bool DownloadingUpdates, int RecentErrorsCount, string AdditionalInformation)
          {
               isRunning = IsRunning;
               serverVersion = ServerVersion;
               // Taken from the running process, not from a parameter: 64-bit when this process is
               // 64-bit.
               is64Bit = Environment.Is64BitProcess;
               // Copied so later changes to the caller's list do not show here; a null list makes
               // the List constructor throw ArgumentNullException.
               secondaryServers = new List<long>(SecondaryServers);
               updatesPending = UpdatesPending;
               downloadingUpdates = DownloadingUpdates;
               recentErrorsCount = RecentErrorsCount;
               additionalInformation = AdditionalInformation;
          }

          public bool IsRunning { get { return isRunning; } }
          public string ServerVersion { get { return serverVersion; } }
          public bool Is64Bit { get { return is64Bit; } }
          /// <summary>
          /// A new copy on each read.
          /// </summary>
          public List<long> SecondaryServers { get { return new List<long>(secondaryServers); } }
          public bool UpdatesPending { get { return updatesPending; } }
          public bool DownloadingUpdates { get { return downloadingUpdates; } }
          public int RecentErrorsCount { get { return recentErrorsCount; } }
          /// <summary>
          /// The only property that can be changed after construction.
          /// </summary>
          public string AdditionalInformation { get { return additionalInformation; } set { additionalInformation = value; } }

          public void Serialize(MFSerializer Serializer)
          {
               // A version byte first, then fields in the order the MFSerializer constructor reads
               // them.
               Serializer.PushByte(1);  //Version
               Serializer.PushBoolean(isRunning);
               Serializer.PushString(serverVersion);
               Serializer.PushBoolean(is64Bit);
               // The server IDs are written one after another by PushListSequentially and read
               // back by GetListSequentially.
               Serializer.PushListSequentially(secondaryServers);
               Serializer.PushBoolean(updatesPending);
               Serializer.PushBoolean(downloadingUpdates);
               Serializer.PushInt32(recentErrorsCount);
               Serializer.PushString(additionalInformation);
          }

          internal ServerStatus(MFSerializer Serializer)
          {
               // Read in Serialize's order; is64Bit here is the sender's value, not this
               // process's.
               byte version = Serializer.GetByte();
               isRunning = Serializer.GetBoolean();
               serverVersion = Serializer.GetString();
               is64Bit = Serializer.GetBoolean();
               secondaryServers = Serializer.GetListSequentially<long>();
               updatesPending = Serializer.GetBoolean();
               downloadingUpdates = Serializer.GetBoolean();
               recentErrorsCount = Serializer.GetInt32();
               additionalInformation = Serializer.GetString();
          }

          ~ServerStatus()
          {
               Dispose(false);
          }

          unsafe private void DisposeMFNativeObjects()
          {
               // The field is cleared after release, so a second call does nothing.
               if (this.serverStatus != null)
               {
                    NativeHelper.Destroy_ServerStatus(this.serverStatus);
                    NativeHelper.Dispose_ServerStatus(this.serverStatus);
                    this.serverStatus = null;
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
