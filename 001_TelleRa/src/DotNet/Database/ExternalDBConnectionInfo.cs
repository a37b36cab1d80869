using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using System.Data.Common;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;

namespace TelleRa.DotNet.Database
{
     public partial class ExternalDBConnectionInfo : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native object owned by this wrapper. It is null before assignment and after disposal,
          /// and every native call below receives it as it stands.
          /// </summary>
          internal unsafe TelleRa.Database.ExternalDBConnectionInfo* extConnInfo;

          /// <summary>
          /// Runs only when Dispose was never called, because Dispose suppresses finalization. It
          /// frees the same native object through the same path.
          /// </summary>
          ~ExternalDBConnectionInfo()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native ExternalDBConnectionInfo object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (extConnInfo != null)
               {
                    // The pointer is copied and the field cleared before any native call. A second
                    // Dispose, or the finalizer, then finds null and skips, even if one of the
                    // calls below throws.
                    TelleRa.Database.ExternalDBConnectionInfo* tempPointer = extConnInfo;
                    extConnInfo = null;

                    // Deallocate runs before Dispose, both on the same pointer. Keep this order.
                    NativeHelper.Deallocate_ExternalDBConnectionInfo(tempPointer);
                    NativeHelper.Dispose_ExternalDBConnectionInfo(tempPointer);
               }
          }

          /// <summary>
          /// Gets a list of the table and view names
          /// </summary>
          public unsafe List<string> GetTablesAndViews()
          {
               DbConnection conn = null;
               try
               {
                    // The connection comes from GetDBConnection and goes back through
                    // ReleaseDBConnection, not Close. The finally block does this on every path,
                    // including exceptions.
                    conn = GetDBConnection();
                    List<string> tables = new List<string>();

                    DataTable schemaTable;

                    // Index 2 of each "Tables" schema row is taken as the name. An empty schema
                    // yields an empty list, and duplicate names are kept.
                    schemaTable = GetSchema(conn, "Tables");

                    for (int r = 0; r < schemaTable.Rows.Count; r++)
                         tables.Add(schemaTable.Rows[r][2].ToString());

                    // Views are read as a separate collection only over ODBC. Over OLE DB, only
                    // the "Tables" collection is listed.
                    if (this.UseODBC)
                    {
                         schemaTable = GetSchema(conn, "Views");
                         for (int r = 0; r < schemaTable.Rows.Count; r++)
                              tables.Add(schemaTable.Rows[r][2].ToString());
                    }

                    return tables;
               }
               finally
               {
                    if (conn != null)
                         ReleaseDBConnection(conn);
               }
          }

          /// <summary>
          /// Returns a list of three values: field/column name, data type name, and field/column size
          /// </summary>
          public unsafe List<object[]> GetColumnSchema(string TableName)
          {
               List<Object[]> colInfo;

               DbConnection conn = null;
               DbCommand cmd = null;
               DbDataReader dataReader = null;

               try
               {
                    conn = GetDBConnection();
                    colInfo = new List<Object[]>();

                    // Access, SQL Server and an ExternalNone name ending in "$" are bracket-quoted
                    // with every "]" doubled. For example, a]b$ becomes [a]]b$]. Other types use
                    // the provider's own quoting rules.
                    if ((this.Type == ExternalDBType.ExternalMSAccess) || (this.Type == ExternalDBType.ExternalMSSQLServer) ||
                         (this.Type == ExternalDBType.ExternalNone && TableName.EndsWith("$")))
                         TableName = "[" + TableName.Replace("]", "]]") + "]";
                    else if (UseODBC)
                    {
                         // QuoteIdentifier with a connection asks the driver for its quote
                         // character, so the connection must already be open.
                         using (OdbcCommandBuilder builder = new OdbcCommandBuilder())
                              TableName = builder.QuoteIdentifier(TableName, conn as OdbcConnection);
                    }
                    else
                    {
                         using (OleDbCommandBuilder builder = new OleDbCommandBuilder())
                              TableName = builder.QuoteIdentifier(TableName, conn as OleDbConnection);
                    }

                    // "WHERE 1 = 0" matches no rows, so the query returns only the column layout
                    // without reading data.
                    if (UseODBC)
                         cmd = new OdbcCommand("SELECT * FROM " + TableName + " WHERE 1 = 0", conn as OdbcConnection);
                    else
                         cmd = new OleDbCommand("SELECT * FROM " + TableName + " WHERE 1 = 0", conn as OleDbConnection);

                    dataReader = cmd.ExecuteReader();
                    DataTable schemaTable = dataReader.GetSchemaTable();

                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                         // The type is looked up again by name through GetOrdinal, which returns
                         // the first match if two columns share a name.
                         string colName = schemaTable.Rows[i]["ColumnName"].ToString();

                         Object[] colArray = new Object[3];
                         colArray[0] = colName; 
                         colArray[1] = dataReader.GetDataTypeName(dataReader.GetOrdinal(colName));
                         colArray[2] = schemaTable.Rows[i]["ColumnSize"];
                         colInfo.Add(colArray);
                    }

                    return colInfo;
               }
               finally
               {
                    // The reader is closed first, then the command is disposed, then the
                    // connection is released. The reader uses the connection until it is closed.
                    if (dataReader != null)
                         dataReader.Close();
                    if (cmd != null)
                         cmd.Dispose();
                    if (conn != null)
                         ReleaseDBConnection(conn);
               }

          }

          /// <summary>
          /// Indicates whether or not the specified type allows Windows authentication. If UseODBC is set, ODBC and OLE DB authentication are separate
          /// since they have different connection string formats for this option. If UseODBC is not set, it's ignored
          /// </summary>
          public static bool AllowWindowsAuthentication(ExternalDBType Type, bool UseODBC)
          {
               // Access allows Windows authentication only over OLE DB. None, ODBC and Oracle
               // never allow it. Every other type, including any added later, falls to the default
               // and allows it.
               switch (Type)
               {
                    case ExternalDBType.ExternalNone:
                         return false;
                    case ExternalDBType.ExternalMSAccess:
                         return !UseODBC;
                    case ExternalDBType.ExternalODBC:
                         return false;
                    case ExternalDBType.ExternalOracle:
                         return false;
                    default:
                         return true;
               }
          }

          /// <summary>
          /// Indicates whether or not the specified type requires the database name to be specified in the connection string
          /// </summary>
          public static bool AllowDatabase(ExternalDBType Type, bool UseODBC)
          {
               // UseODBC is not consulted. Only None, ODBC and Access are excluded from naming a
               // database.
               if (Type == ExternalDBType.ExternalNone || Type == ExternalDBType.ExternalODBC ||
                    Type == ExternalDBType.ExternalMSAccess)
                    return false;
               else
                    return true;
          }

          /// <summary>
          /// Indicates whether or not the specified type allows the server name to be specified in the connection string
          /// </summary>
          public static bool AllowServer(ExternalDBType Type, bool UseODBC)
          {
               // Every type except None and ODBC allows a server, Access included. UseODBC is not
               // consulted.
               switch (Type)
               {
                    case ExternalDBType.ExternalNone:
                    case ExternalDBType.ExternalODBC:
                         return false;
               }
               return true;
          }

          /// <summary>
          /// Indicates whether or not the specified ExternalDBType is file-based
          /// </summary>
          public static bool FileBasedDatabase(ExternalDBType Type)
          {
               // Access is the only type treated as file-based.
               return Type == ExternalDBType.ExternalMSAccess ? true : false;
          }

          /// <summary>
          /// Indicates if ODBC connections are allowed; returns false when a direct connection is requested
          /// </summary>
          public static bool AllowODBC(ExternalDBType Type, bool Direct)
          {
               // Type is ignored. The answer depends only on Direct.
               return !Direct;
          }

          #region IDisposable Members
          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               // The finalizer and Dispose share this path, so it frees native memory only and
               // touches no other managed object.
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               // Once the native object is freed, finalization is suppressed so the finalizer does
               // not repeat the work.
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
