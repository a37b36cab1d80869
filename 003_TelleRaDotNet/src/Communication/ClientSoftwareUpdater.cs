using System;
using System.IO;
using TelleRa.Communication;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Keeps the downloaded software updates of a component in the Updates directory, under the
    /// component's name. They come from the update site named by the SOFTWARE_UPDATE_URL setting,
    /// which answers SoftwareUpdateRequests with the next chunk of an update package.
    /// </summary>
    public static class ClientSoftwareUpdater
    {
        private static string UpdatesDirectory(SoftwareComponentType Component)
        {
            return Path.Combine(Path.Combine(Utility.DocumentsPath, "Updates"), Component.ToString());
        }

        /// <summary>
        /// True when update packages have been downloaded and not yet applied.
        /// </summary>
        public static bool HasUpdatesPending(SoftwareComponentType Component)
        {
            string directory = UpdatesDirectory(Component);
            return Directory.Exists(directory) && Directory.GetFiles(directory).Length > 0;
        }

        /// <summary>
        /// Downloads the update package chunk by chunk; Progress, when given, gets the percent done
        /// after each chunk.
        /// </summary>
        public static void DownloadUpdates(SoftwareComponentType Component, DBConnection Connection, Action<int> Progress)
        {
            string url = Utility.AppSettings.GetSetting<string>("SOFTWARE_UPDATE_URL", "HTTP://127.0.0.1/TelleRaUpdates/client.req");
            SoftwareUpdateRequest request = new SoftwareUpdateRequest(Component, Connection, true);
            string directory = UpdatesDirectory(Component);
            Directory.CreateDirectory(directory);
            while (true)
            {
                SoftwareUpdateReply reply = MFSerializer.Deserialize<SoftwareUpdateReply>((byte[])ServerRequest.SendServerRequest(RequestType.ClientSoftwareUpdate, url, MFSerializer.Serialize(request), 60));
                if (reply.ErrorMessage != null)
                {
                    throw new Exception(reply.ErrorMessage);
                }
                if (!reply.UpdatesAvailable || reply.NextChunk == null)
                {
                    return;
                }

                string fileName = Path.Combine(directory, Path.GetFileName(reply.FileName));
                using (FileStream file = new FileStream(fileName, reply.ReportedCurrentLength == 0 ? FileMode.Create : FileMode.Append))
                {
                    file.Write(reply.NextChunk, 0, reply.NextChunk.Length);
                }
                int length = (int)new FileInfo(fileName).Length;
                if (Progress != null && reply.TotalFileSize > 0)
                {
                    Progress(Math.Min(100, length * 100 / reply.TotalFileSize));
                }
                if (length >= reply.TotalFileSize)
                {
                    return;
                }
                request = new SoftwareUpdateRequest(request, reply, length);
            }
        }

        /// <summary>
        /// Starts each downloaded package with the given arguments and ends this process, so that
        /// the packages can replace its files.
        /// </summary>
        public static void DoQuitAndApplyLocalUpdates(SoftwareComponentType Component, string Arguments, bool WaitForUpdates)
        {
            if (!HasUpdatesPending(Component))
            {
                throw new Exception("There are no downloaded updates to apply.");
            }
            foreach (string package in Directory.GetFiles(UpdatesDirectory(Component)))
            {
                System.Diagnostics.Process update = System.Diagnostics.Process.Start(package, Arguments == null ? "" : Arguments);
                if (WaitForUpdates && update != null)
                {
                    update.WaitForExit();
                }
            }
            Environment.Exit(0);
        }
    }
}
