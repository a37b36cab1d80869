/*
 * Holds the settings for reaching an outside database, stores and restores them through
 * MFSerializer in one fixed field order, and turns them into an ODBC or OLE DB connection string.
 * ExecuteQuery opens a connection from that string, binds the values as positional parameters,
 * copies every row into MFRecords and disposes of the connection whether or not the query
 * succeeds. A non-empty custom connection string overrides everything else: BuildConnectionString
 * returns it unchanged, DisplayName reports a custom connection and IsMissingData reports nothing
 * missing. Step references inside the texts can be listed, renamed in place or converted into a
 * new copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Reflection;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     /// <summary>
     /// The settings of a connection to an outside database; any of the texts may be a step
     /// reference ("{S:Step Name}").
     /// </summary>
     public partial class ExternalDBConnectionInfo
     {
          private ExternalDBType type;
          private string serverName = "";
          private string databaseName = "";
          private string serverLogin = "";
          private string serverPassword = "";
          /// <summary>
          /// Only takes effect where AllowWindowsAuthentication permits it for the type and the
          /// ODBC choice; otherwise the login and password are used.
          /// </summary>
          private bool useWindowsAuthentication;
          private bool useODBC;
          private bool useDirect;
          /// <summary>
          /// No constructor parameter sets this. It is assigned by deserialization, by the copies
          /// made in WithoutDirect and ConvertStepReferences, and by ReplaceStepReferences.
          /// </summary>
          private string customConnectionString = "";

          /// <summary>
          /// Null texts become "", so later Length checks and Replace calls have a string to work
          /// on. The custom connection string starts empty.
          /// </summary>
          public ExternalDBConnectionInfo(ExternalDBType Type, string ServerName, string DatabaseName, string ServerLogin, string ServerPassword,
               bool UseWindowsAuthentication, bool UseODBC, bool UseDirect)
          {
               type = Type;
               serverName = ServerName ?? "";
               databaseName = DatabaseName ?? "";
               serverLogin = ServerLogin ?? "";
               serverPassword = ServerPassword ?? "";
               useWindowsAuthentication = UseWindowsAuthentication;
               // An ODBC data source is reached through ODBC whatever the option says.
               useODBC = UseODBC || Type == ExternalDBType.ExternalODBC;
               useDirect = UseDirect;
          }

          /// <summary>
          /// Reads the fields in exactly the order Serialize writes them. The leading version byte
          /// is consumed to keep the stream in step. useODBC is taken as stored and is not forced
          /// for an ODBC type here.
          /// </summary>
          public ExternalDBConnectionInfo(MFSerializer Serializer)
          {
               byte version = Serializer.GetByte();
               type = (ExternalDBType)Serializer.GetByte();
               serverName = Serializer.GetString();
               databaseName = Serializer.GetString();
               serverLogin = Serializer.GetString();
               serverPassword = Serializer.GetString();
               useWindowsAuthentication = Serializer.GetBoolean();
               useODBC = Serializer.GetBoolean();
               useDirect = Serializer.GetBoolean();
               customConnectionString = Serializer.GetString();
          }

          public void Serialize(MFSerializer Serializer)
          {
               // Layout: a version byte of 1, the type as one byte, four strings, three booleans,
               // then the custom string.
               Serializer.PushByte(1);       // version
               Serializer.PushByte((byte)type);
               Serializer.PushString(serverName);
               Serializer.PushString(databaseName);
               Serializer.PushString(serverLogin);
               Serializer.PushString(serverPassword);
               Serializer.PushBoolean(useWindowsAuthentication);
               Serializer.PushBoolean(useODBC);
               Serializer.PushBoolean(useDirect);
               Serializer.PushString(customConnectionString);
          }

          public ExternalDBType Type { get { return type; } }
          public string ServerName { get { return serverName; } }
          public string DatabaseName { get { return databaseName; } }
          public string ServerLogin { get { return serverLogin; } }
          public string ServerPassword { get { return serverPassword; } }
          public bool UseWindowsAuthentication { get { return useWindowsAuthentication; } }
          public bool UseODBC { get { return useODBC; } }
          /// <summary>
          /// The device connects to the database itself rather than through the server.
          /// </summary>
          public bool UseDirect { get { return useDirect; } }
          public string CustomConnectionString { get { return customConnectionString; } }

          /// <summary>
          /// "Custom connection", or the type with the server (or database) it connects to.
          /// </summary>
          public string DisplayName
          {
               get
               {
                    if (customConnectionString.Length > 0)
                         return "Custom connection";
                    // The type's DescriptionAttribute text (or its enum name) is followed by the
                    // server name or the database name, as AllowServer decides for this type and
                    // ODBC choice.
                    return EnumDescription(type) + " connection to " + (AllowServer(type, useODBC) ? serverName : databaseName);
               }
          }

          /// <summary>
          /// The connection string, without the password.
          /// </summary>
          public string ConnectionDescription
          {
               // Passing false leaves the password slot empty. For example, an OLE DB SQL Server
               // connection with server S1, database D1 and login sa gives "Provider=SQLOLEDB;Data
               // Source=S1;Initial Catalog=D1;User ID=sa;Password=;". A custom string is returned
               // whole.
               get { return BuildConnectionString(false); }
          }

          public bool IsMissingData
          {
               get
               {
                    if (customConnectionString.Length > 0)
                         return false;
                    // Without a custom string, these two types cannot be built into a connection,
                    // so they always count as missing data.
                    if (type == ExternalDBType.ExternalCustom || type == ExternalDBType.ExternalNone)
                         return true;
                    // An ODBC data source is named (its DSN) where the others name their database.
                    return (AllowServer(type, useODBC) && serverName.Length == 0) || ((AllowDatabase(type, useODBC) || type == ExternalDBType.ExternalODBC) && databaseName.Length == 0);
               }
          }

          public void ReplaceStepReferences(string OldStepName, string NewStepName)
          {
               // Renaming Amount to Total turns every "{S:Amount}" into "{S:Total}" in all five
               // texts. String.Replace is ordinal and case-sensitive, so "{S:amount}" is left
               // unchanged.
               string oldReference = "{S:" + OldStepName + "}";
               string newReference = "{S:" + NewStepName + "}";
               serverName = serverName.Replace(oldReference, newReference);
               databaseName = databaseName.Replace(oldReference, newReference);
               serverLogin = serverLogin.Replace(oldReference, newReference);
               serverPassword = serverPassword.Replace(oldReference, newReference);
               customConnectionString = customConnectionString.Replace(oldReference, newReference);
          }

          private static string EnumDescription(ExternalDBType Type)
          {
               // Finds the enum member's field by its name and reads its first
               // DescriptionAttribute. When there is none, the plain member name is returned.
               object[] descriptions = typeof(ExternalDBType).GetField(Type.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
               return descriptions.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)descriptions[0]).Description : Type.ToString();
          }

          private string BuildConnectionString(bool WithPassword)
          {
               if (customConnectionString.Length > 0)
                    return customConnectionString;
               // With Windows authentication the login part is "Trusted_Connection=yes;" over ODBC
               // or "Integrated Security=SSPI;" over OLE DB. Otherwise it names the user and
               // password, e.g. "Uid=sa;Pwd=x;" over ODBC with the password, or "Uid=sa;Pwd=;"
               // without it.
               string login = useWindowsAuthentication && AllowWindowsAuthentication(type, useODBC)
                    ? (useODBC ? "Trusted_Connection=yes;" : "Integrated Security=SSPI;")
                    : (useODBC ? "Uid=" : "User ID=") + serverLogin + ";" + (useODBC ? "Pwd=" : "Password=") + (WithPassword ? serverPassword : "") + ";";
               // Oracle and Access use only serverName. Access places it in Dbq or Data Source. An
               // ODBC data source uses databaseName as its DSN. Custom, None and any other type
               // fall through to "".
               switch (type)
               {
                    case ExternalDBType.ExternalMSSQLServer:
                         return (useODBC ? "Driver={SQL Server};Server=" + serverName + ";Database=" : "Provider=SQLOLEDB;Data Source=" + serverName + ";Initial Catalog=") + databaseName + ";" + login;
                    case ExternalDBType.ExternalOracle:
                         return (useODBC ? "Driver={Microsoft ODBC for Oracle};Server=" : "Provider=OraOLEDB.Oracle;Data Source=") + serverName + ";" + login;
                    case ExternalDBType.ExternalMSAccess:
                         return (useODBC ? "Driver={Microsoft Access Driver (*.mdb)};Dbq=" : "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=") + serverName + ";" + login;
                    case ExternalDBType.ExternalDB2:
                         return (useODBC ? "Driver={IBM DB2 ODBC DRIVER};Hostname=" + serverName + ";Database=" : "Provider=IBMDADB2;Hostname=" + serverName + ";Data Source=") + databaseName + ";" + login;
                    case ExternalDBType.ExternalODBC:
                         return "DSN=" + databaseName + ";" + login;
               }
               return "";
          }

          /// <summary>
          /// An open connection over ODBC or OLE DB, as UseODBC chooses.
          /// </summary>
          private DbConnection GetDBConnection()
          {
               // The caller owns the returned open connection and must hand it to
               // ReleaseDBConnection.
               DbConnection conn;
               if (useODBC)
                    conn = new OdbcConnection(BuildConnectionString(true));
               else
                    conn = new OleDbConnection(BuildConnectionString(true));
               try
               {
                    // If Open throws, the unopened connection is disposed and the exception
                    // rethrown, so nothing is left holding driver resources.
                    conn.Open();
               }
               catch
               {
                    conn.Dispose();
                    throw;
               }
               return conn;
          }

          private void ReleaseDBConnection(DbConnection Connection)
          {
               // Dispose also closes the connection.
               Connection.Dispose();
          }

          /// <summary>
          /// A schema collection of the open connection, "Tables" or "Views". Mono's System.Data
          /// ships without the description of the ODBC collections, so over ODBC the rows come
          /// from the driver's SQLTables as GetSchema itself reads them (TABLE_CAT, TABLE_SCHEM,
          /// TABLE_NAME, TABLE_TYPE, REMARKS).
          /// </summary>
          private static DataTable GetSchema(DbConnection Connection, string CollectionName)
          {
               if (!(Connection is OdbcConnection))
                    return Connection.GetSchema(CollectionName);
               MethodInfo catalog = typeof(OdbcCommand).GetMethod("ExecuteReaderFromSQLMethod", BindingFlags.Instance | BindingFlags.NonPublic);
               // The three nulls leave catalog, schema and table name unfiltered. Only the table
               // type narrows the rows, and any collection name other than "Views" asks for
               // tables.
               object[] arguments = { null, null, null, CollectionName == "Views" ? "VIEW" : "TABLE" };
               DataSet schema = new DataSet();
               // Constraints are off so Load does not reject rows against constraints it infers
               // from the reader.
               schema.EnforceConstraints = false;
               using (OdbcCommand command = ((OdbcConnection)Connection).CreateCommand())
               using (DbDataReader reader = (DbDataReader)catalog.Invoke(command, new object[] { arguments, Enum.Parse(catalog.GetParameters()[1].ParameterType, "SQLTABLES") }))
                    schema.Load(reader, LoadOption.OverwriteChanges, CollectionName);
               // Load named the table after CollectionName; in this new DataSet it is the only
               // table.
               return schema.Tables[0];
          }

          /// <summary>
          /// A copy with the direct flag cleared, so it connects through the server; all else,
          /// the custom connection string too, is kept.
          /// </summary>
          public ExternalDBConnectionInfo WithoutDirect()
          {
               // The constructor does not take the custom string, so it is copied separately.
               // useODBC passes through unchanged.
               ExternalDBConnectionInfo copy = new ExternalDBConnectionInfo(type, serverName, databaseName, serverLogin, serverPassword, useWindowsAuthentication, useODBC, false);
               copy.customConnectionString = customConnectionString;
               return copy;
          }

          /// <summary>
          /// A copy whose texts have their step references replaced through Convert.
          /// </summary>
          internal ExternalDBConnectionInfo ConvertStepReferences(Func<string, string> Convert)
          {
               // The type and the three flags are carried over unchanged. Only the five texts go
               // through Convert.
               ExternalDBConnectionInfo converted = new ExternalDBConnectionInfo(type, Convert(serverName), Convert(databaseName), Convert(serverLogin), Convert(serverPassword), useWindowsAuthentication, useODBC, useDirect);
               converted.customConnectionString = Convert(customConnectionString);
               return converted;
          }

          /// <summary>
          /// Runs the statement on the data source, Values filling its ? parameters in order, and
          /// returns the records it finds (none for a statement that returns no rows).
          /// </summary>
          internal MFRecords ExecuteQuery(string SQL, MFDBValues Values)
          {
               // The connection is obtained before the try, so a failed open throws here;
               // GetDBConnection has already disposed of it.
               DbConnection conn = GetDBConnection();
               try
               {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                         cmd.CommandText = SQL;
                         // Parameters are unnamed and added in list order, so the first value
                         // fills the first ? and so on.
                         foreach (object value in Values.values)
                         {
                              DbParameter parameter = cmd.CreateParameter();
                              parameter.Value = value;
                              cmd.Parameters.Add(parameter);
                         }
                         using (DbDataReader reader = cmd.ExecuteReader())
                         {
                              List<string> columns = new List<string>();
                              // Column names are taken from the reader before any row is read, so
                              // an empty result still keeps its columns. A statement that returns
                              // no rows has a FieldCount of 0 and gives records with no columns.
                              for (int i = 0; i < reader.FieldCount; i++)
                                   columns.Add(reader.GetName(i));
                              MFRecords records = new MFRecords(columns);
                              while (reader.Read())
                              {
                                   // Each row gets its own array, which GetValues fills in column
                                   // order.
                                   object[] row = new object[columns.Count];
                                   reader.GetValues(row);
                                   records.AddRecord(row);
                              }
                              return records;
                         }
                    }
               }
               finally
               {
                    // Runs on success and on any exception from the command or reader.
                    ReleaseDBConnection(conn);
               }
          }

          public List<string> GetStepReferences()
          {
               List<string> steps = new List<string>();
               // Keeps first-seen order and drops duplicates with a case-sensitive check. For
               // example, "{S:A}" in both the server name and the login gives a single "A".
               foreach (string text in new string[] { serverName, databaseName, serverLogin, serverPassword, customConnectionString })
                    foreach (string step in Utility.GetStepReferences(text))
                         if (!steps.Contains(step))
                              steps.Add(step);
               return steps;
          }
     }
}
