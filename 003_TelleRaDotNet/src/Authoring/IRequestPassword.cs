/*
 * Contract for asking a user for a task's password; the retry flag is passed by reference, so the
 * implementer can both read and change it.
 */
#define MFWINAPI
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet;
using TelleRa.DotNet.ScreenDesign;
using System.Xml.Serialization;
using DBConnection = TelleRa.DotNet.Database.DBConnection;

namespace TelleRa.DotNet.Authoring
{
    public interface IRequestPassword
    {
            string RequestPassword(LibraryTask TargetTask, ref bool RetryOnFailure);
    }
}
