using System;
using System.Text;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Request class used to request a software update.  Should generally be instantiated for WebConnection.GetUpdate() 
    /// (with a null/empty Component value), for Server.RequestUpdate (for the server component), and for the ClientUpdater in BrivoTix (for the windows client).
    /// 
    /// Then the UpdateSoftware() method should be used.
    /// </summary>
    public class SoftwareUpdateRequest : MFISerialize
    {
        private int major;
        private int minor;
        private int point;
        private int build;
        /// <summary>
        /// -1 means no database version was taken; it stays -1 when no server connection is given.
        /// </summary>
        private int databaseVersion = -1;
        private SoftwareComponentType component;
        private bool downloadNextChunk;
        private string downloadFileName = "";
        /// <summary>
        /// -1 means no download is in progress and 0 means a download starts at the beginning of
        /// the file.
        /// </summary>
        private int downloadCurrentLength = -1;
        private string licenseKey;

        /// <summary>
        /// Creates a new update request for a given component.
        /// </summary>
        public SoftwareUpdateRequest(SoftwareComponentType Component, DBConnection ServerConnection, bool BeginDownload)
        {
            this.component = Component;
            major = Utility.SoftwareVersionMajor;
            minor = Utility.SoftwareVersionMinor;
            point = Utility.SoftwareVersionPoint;
            build = Utility.SoftwareVersionBuild;

            // Only WinClient and WinClient64 requests may be built without a server connection;
            // every other component throws.
            if (ServerConnection == null && Component != SoftwareComponentType.WinClient && Component != SoftwareComponentType.WinClient64)
                throw new Exception("A server connection is required.");

            if (ServerConnection != null)
            {
                // The connection is locked so the database version and license key are read
                // together without another thread on the same connection in between.
                lock (ServerConnection)
                {
                    databaseVersion = ServerConnection.DatabaseVersion;
                    licenseKey = ServerConnection.LicenseInfo.LicenseKey;
                }
            }
            // With BeginDownload the first request asks for a chunk starting at offset 0; without
            // it the offset is -1 and no chunk is requested.
            if (BeginDownload)
            {
                downloadNextChunk = true;
                downloadCurrentLength = 0;
            }
            else
            {
                downloadNextChunk = false;
                downloadCurrentLength = -1;
            }
        }

        /// <summary>
        /// Copy constructor with updated values (typically to keep downloading this item).
        /// </summary>
        public SoftwareUpdateRequest(SoftwareUpdateRequest OriginalRequest, SoftwareUpdateReply LastReply, int CurrentFileLength)
        {
            this.component = OriginalRequest.component;
            this.major = OriginalRequest.major;
            this.minor = OriginalRequest.minor;
            this.point = OriginalRequest.point;
            this.build = OriginalRequest.build;
            this.databaseVersion = OriginalRequest.databaseVersion;
            this.licenseKey = OriginalRequest.licenseKey;
            // Each follow-up request continues the file named in the last reply, starting at the
            // length the caller already holds. For example, after 65536 bytes are saved, the next
            // chunk starts at 65536.
            downloadNextChunk = true;
            downloadCurrentLength = CurrentFileLength;
            downloadFileName = LastReply.FileName;
        }

        /// <summary>
        /// Creates a new request given a server.  
        /// </summary>
        internal SoftwareUpdateRequest(Server Server, DBConnection ServerConnection)
        {
            // The 32-bit component is chosen here and then switched to its 64-bit form below if
            // the server reports 64-bit.
            component = Server.IsThinClientServer ? SoftwareComponentType.ThinClientServer : SoftwareComponentType.Server;

            // A null status throws MFServerException, so no request is ever built for a server
            // that cannot be reached.
            ServerStatus status = Server.GetStatus(false,false,false);
            if (status == null)
                throw new MFServerException("Server status cannot be retrieved for server \"" + Server.InternalRequestURL + "\"");
            if (status.Is64Bit)
            {
                if (component == SoftwareComponentType.Server)
                    component = SoftwareComponentType.Server64;
                else if (component == SoftwareComponentType.ThinClientServer)
                    component = SoftwareComponentType.ThinClientServer64;
            }

            string version = status.ServerVersion;

            string[] versions = version.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (versions.Length != 4)
                throw new Exception("Invalid server version information.");

            major = Convert.ToInt32(versions[0]);
            minor = Convert.ToInt32(versions[1]);
            point = Convert.ToInt32(versions[2]);
            // Any text after a space in the last part is cut off before parsing, so "340 beta"
            // becomes build 340. A part that begins with a space is left as is, because IndexOf
            // returns 0 and the test needs a value above 0.
            if (versions[3].IndexOf(" ") > 0)
                versions[3] = versions[3].Substring(0, versions[3].IndexOf(" "));
            build = Convert.ToInt32(versions[3]);
            // The connection is checked only after the server status and version have been parsed,
            // so a bad version string throws before a missing connection does.
            if (ServerConnection == null)
                throw new Exception("A server connection is required.");
            databaseVersion = ServerConnection.DatabaseVersion;
            licenseKey = ServerConnection.LicenseInfo.LicenseKey;
            downloadNextChunk = false;
            downloadCurrentLength = -1;
        }

        /// <summary>
        /// The component that the current version information belongs to.
        /// </summary>
        public SoftwareComponentType Component { get { return component; } }
        /// <summary>
        /// A complete version string for the component.
        /// </summary>
        public string Version { get { return major + "." + minor + "." + point + "." + build; } }
        /// <summary>
        /// Version string for the threshold current version of the database part of a server component (differs for SQL Server vs Oracle).
        /// If Component is not SoftwareComponentType.Server or SoftwareComponentType.ThinClientServer then this is -1.
        /// </summary>
        public int DBVersion { get { return databaseVersion; } }
        /// <summary>
        /// Encrypted String of the license key information.
        /// </summary>
        public string LicenseKey { get { return licenseKey; } }

        /// <summary>
        /// True if we are furhter downloading a given file.
        /// </summary>
        public bool DownloadChunk { get { return downloadNextChunk; } }
        /// <summary>
        /// File name that is validating the offset during our update downloading.
        /// </summary>
        public string DownloadFileName { get { return downloadFileName; } }
        /// <summary>
        /// File name's current offset.
        /// </summary>
        public int DownloadFileCurrentLength { get { return downloadCurrentLength; } }

        #region Serialization
        /// <summary>
        /// IMFSerialize required, serialization method.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2);
            // This marker string lets the reader reject a stream that is not a software update
            // request.
            Serializer.PushString("MF*SOFTWARE");
            Serializer.PushInt32(major);
            Serializer.PushInt32(minor);
            Serializer.PushInt32(point);
            Serializer.PushInt32(build);
            Serializer.PushInt32(databaseVersion);
            // A flag byte written before the license key lets a null key come back as null instead
            // of some other value.
            if (licenseKey == null)
                Serializer.PushByte(0);
            else
            {
                Serializer.PushByte(1);
                Serializer.PushString(licenseKey);
            }
            Serializer.PushByte((byte)component);
            Serializer.PushBoolean(downloadNextChunk);
            Serializer.PushString(downloadFileName);
            Serializer.PushInt32(downloadCurrentLength);
        }

        /// <summary>
        /// IMFSerialize required, deserialization constructor.
        /// </summary>
        public SoftwareUpdateRequest(MFSerializer Serializer)
        {
            byte serializerVersion = Serializer.GetByte();
            if (Serializer.GetString() != "MF*SOFTWARE")
                throw new Exception("Invalid software update request.");
            major = Serializer.GetInt32();
            minor = Serializer.GetInt32();
            point = Serializer.GetInt32();
            build = Serializer.GetInt32();
            databaseVersion = Serializer.GetInt32();
            // Version 1 has no license flag byte, so its license key is always null.
            if (serializerVersion == 1)
                licenseKey = null;
            else if (Serializer.GetByte() == 1)
                licenseKey = Serializer.GetString();
            else
                licenseKey = null;
            // The component is cast to byte on write and back on read, so its enum values must fit
            // in 0 to 255.
            component = (SoftwareComponentType)Serializer.GetByte();
            downloadNextChunk = Serializer.GetBoolean();
            downloadFileName = Serializer.GetString();
            downloadCurrentLength = Serializer.GetInt32();
        }
        #endregion


    }
}
