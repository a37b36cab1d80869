using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     /// <summary>
     /// The make-up of a data object: its table name and its columns with their SQLite types.
     /// Save makes the table (after MakeNew) or adds the columns it lacks.
     /// </summary>
     public partial class ObjectDefinition
     {
          /// <summary>
          /// Stays null after deserializing without that context, and Save then needs a Connection
          /// argument.
          /// </summary>
          private DBConnection connection;
          private string name;
          private List<string> columnNames = new List<string>();
          private List<string> columnTypes = new List<string>();
          private bool isNew;

          public ObjectDefinition(DBConnection Connection, string ObjectName)
          {
               connection = Connection;
               // The stored name is the one GetObjectInfo reports, not the argument as passed.
               name = Connection.GetObjectInfo(ObjectName, true).ObjectName;
               // table_info yields one row per column, read in column order, with the column's
               // name and its declared type text.
               MFRecords records = Connection.ExecuteReader("PRAGMA table_info(" + name + ")").GetAsRecords();
               for (int i = 0; i < records.RecordCount; i++)
               {
                    columnNames.Add(records[i].GetString("name"));
                    columnTypes.Add(records[i].GetString("type"));
               }
          }

          public ObjectDefinition(MFSerializer Serializer)
          {
               if (Serializer.HasContext("DBCONNECTION"))
                    connection = (DBConnection)Serializer.GetContext("DBCONNECTION");
               // isNew is not serialized, so a deserialized definition takes the ALTER path on
               // Save until MakeNew is called.
               byte version = Serializer.GetByte();
               name = Serializer.GetString();
               columnNames = Serializer.GetListSequentially<string>();
               columnTypes = Serializer.GetListSequentially<string>();
          }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);       // version
               Serializer.PushString(name);
               Serializer.PushListSequentially<string>(columnNames);
               Serializer.PushListSequentially<string>(columnTypes);
          }

          public string Name
          {
               get { return name; }
          }

          public string DisplayName
          {
               get { return name; }
          }

          private bool HasColumn(string ColumnName)
          {
               foreach (string column in columnNames)
                    if (string.Compare(column, ColumnName, true) == 0)
                         return true;
               return false;
          }

          /// <summary>
          /// Adds the columns of Definition that this one lacks; its own columns are kept.
          /// </summary>
          public void Merge(ObjectDefinition Definition)
          {
               // Example: with ID and Name here and "name" and Price in Definition, only Price is
               // added, because "name" matches Name ignoring case.
               for (int i = 0; i < Definition.columnNames.Count; i++)
                    if (!HasColumn(Definition.columnNames[i]))
                    {
                         columnNames.Add(Definition.columnNames[i]);
                         columnTypes.Add(Definition.columnTypes[i]);
                    }
          }

          /// <summary>
          /// The next Save makes the object's table.
          /// </summary>
          public void MakeNew()
          {
               isNew = true;
          }

          /// <summary>
          /// Saves the definition to Connection, or to its own connection when that is null.
          /// </summary>
          public void Save(DBConnection Connection)
          {
               DBConnection target = Connection ?? connection;
               if (isNew)
               {
                    StringBuilder columns = new StringBuilder();
                    for (int i = 0; i < columnNames.Count; i++)
                    {
                         // Columns ID INTEGER and Name TEXT give "ID INTEGER PRIMARY KEY
                         // AUTOINCREMENT, Name TEXT"; a column named id in any case becomes the
                         // key.
                         columns.Append(i == 0 ? "" : ", ").Append(columnNames[i]).Append(" ").Append(columnTypes[i]);
                         if (string.Compare(columnNames[i], "ID", true) == 0)
                              columns.Append(" PRIMARY KEY AUTOINCREMENT");
                    }
                    target.ExecuteNonQuery("CREATE TABLE " + name + " (" + columns + ")", null, false);
                    // Cleared so a later Save adds missing columns instead of creating the table
                    // again.
                    isNew = false;
               }
               else
               {
                    // Existing columns are read from the target connection, so the comparison is
                    // against the table actually being changed.
                    ObjectInfo existing = target.GetObjectInfo(name, true);
                    for (int i = 0; i < columnNames.Count; i++)
                         if (!existing.HasColumn(columnNames[i]))
                              target.ExecuteNonQuery("ALTER TABLE " + name + " ADD COLUMN " + columnNames[i] + " " + columnTypes[i], null, false);
               }
               // Runs after both paths so that later lookups on the connection see the new table
               // or columns.
               target.RefreshCaches();
          }
     }
}
