/*
 * Loads one row of a data object into a list of ColumnEntry values, either by querying the
 * object's table by ID or from a serialized copy, and writes it back with Save. The DBConnection
 * and object info taken at construction serve every later step: naming, column lookup, serializing
 * and saving. Serialize and the serializer constructor share one layout, and each value carries a
 * type byte so that PushValue and GetValue stay in step.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     /// <summary>
     /// One row of a data object, with a ColumnEntry for each of its columns.
     /// </summary>
     public partial class ItemEntry
     {
          private DBConnection connection;
          /// <summary>
          /// -1 means the item has no row ID yet; Save then inserts and takes the ID the database
          /// assigns.
          /// </summary>
          private long id = -1;
          private List<ColumnEntry> columns = new List<ColumnEntry>();

          /// <summary>
          /// Reads the item with this ID from the object's table.
          /// </summary>
          public ItemEntry(DBConnection Connection, string ObjectName, object InstanceID)
          {
               connection = Connection;
               objectInfoWrapper = Connection.GetObjectInfo(ObjectName, true);
               // Convert.ToInt64 accepts any convertible ID, such as an int 42 or the string "42".
               id = Convert.ToInt64(InstanceID);
               MFDBValues values = new MFDBValues();
               values.AddInt64(id, "ID");
               // The ID is bound as a parameter. The table name comes from the object info.
               MFRecords records = Connection.ExecuteReader("SELECT * FROM " + objectInfoWrapper.ObjectName + " WHERE ID=?", values).GetAsRecords();
               if (records.RecordCount == 0)
                    throw new Exception("The item " + id.ToString() + " of \"" + ObjectName + "\" does not exist.");
               // Entries follow the object info's column order, and each value is picked by column
               // name from the first record.
               for (int i = 0; i < objectInfoWrapper.ColumnCount; i++)
               {
                    ColumnInfo column = objectInfoWrapper[i];
                    columns.Add(new ColumnEntry(column, records[0][column.ColumnName], objectInfoWrapper));
               }
          }

          /// <summary>
          /// Reads an item that Serialize wrote, for the database given as the "DBCONNECTION"
          /// context; columns the object no longer has are skipped.
          /// </summary>
          public ItemEntry(MFSerializer Serializer)
          {
               // The serializer must carry a DBConnection under "DBCONNECTION" before this
               // constructor runs.
               connection = (DBConnection)Serializer.GetContext("DBCONNECTION");
               byte version = Serializer.GetByte();
               objectInfoWrapper = connection.GetObjectInfo(Serializer.GetString(), true);
               id = Serializer.GetInt64();
               int count = Serializer.GetInt32();
               for (int i = 0; i < count; i++)
               {
                    string name = Serializer.GetString();
                    // The value is read before the column check, so the stream stays aligned even
                    // when the column is skipped.
                    object value = GetValue(Serializer);
                    if (objectInfoWrapper.HasColumn(name))
                         columns.Add(new ColumnEntry(objectInfoWrapper[name], value, objectInfoWrapper));
               }
          }

          public void Serialize(MFSerializer Serializer)
          {
               // Layout: version byte, object name, ID, column count, then one name and tagged
               // value pair per column.
               Serializer.PushByte(1);       // version
               Serializer.PushString(objectInfoWrapper.ObjectName);
               Serializer.PushInt64(id);
               Serializer.PushInt32(columns.Count);
               foreach (ColumnEntry column in columns)
               {
                    Serializer.PushString(column.ColumnInfo.ColumnName);
                    PushValue(Serializer, column.Value);
               }
          }

          // A type byte, then the value: 0 null, 1 Int64, 2 Double, 3 String, 4 bytes, 5 date, 6 Boolean.
          private static void PushValue(MFSerializer Serializer, object Value)
          {
               // Types are narrowed on the way out. An int 7 is written as tag 1 and reads back as
               // a long. A decimal 2.5 reads back as a double. Any other type, such as a Guid,
               // becomes an invariant-culture string.
               if (Value == null || Value is DBNull) Serializer.PushByte(0);
               else if (Value is long || Value is int) { Serializer.PushByte(1); Serializer.PushInt64(Convert.ToInt64(Value)); }
               else if (Value is double || Value is decimal || Value is float) { Serializer.PushByte(2); Serializer.PushDouble(Convert.ToDouble(Value)); }
               else if (Value is byte[]) { Serializer.PushByte(4); Serializer.PushBytes((byte[])Value); }
               else if (Value is DateTime) { Serializer.PushByte(5); Serializer.PushDate((DateTime)Value); }
               else if (Value is bool) { Serializer.PushByte(6); Serializer.PushBoolean((bool)Value); }
               else { Serializer.PushByte(3); Serializer.PushString(Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture)); }
          }

          private static object GetValue(MFSerializer Serializer)
          {
               // Tag 0 and any unknown tag give null, so a DBNull that was written comes back as
               // null.
               switch (Serializer.GetByte())
               {
                    case 1: return Serializer.GetInt64();
                    case 2: return Serializer.GetDouble();
                    case 3: return Serializer.GetString();
                    case 4: return Serializer.GetBytes();
                    case 5: return Serializer.GetDate();
                    case 6: return Serializer.GetBoolean();
               }
               return null;
          }

          public long ID
          {
               get { return id; }
          }

          public ObjectInfo ObjectInfo
          {
               get { return objectInfoWrapper; }
          }

          /// <summary>
          /// The value of the object's naming column (see ObjectInfo.ItemNameAttributeName).
          /// </summary>
          public string Name
          {
               // Goes through the string indexer, so a missing naming column throws
               // IndexOutOfRangeException.
               get { return MFRecord.ToString(this[objectInfoWrapper.ItemNameAttributeName].Value); }
          }

          public ColumnEntry this[int Index]
          {
               get { return columns[Index]; }
          }

          public ColumnEntry this[string ColumnName]
          {
               get
               {
                    // Matching ignores case, and the first matching column wins.
                    foreach (ColumnEntry column in columns)
                         if (string.Compare(column.ColumnInfo.ColumnName, ColumnName, true) == 0)
                              return column;
                    throw new IndexOutOfRangeException("The item has no column \"" + ColumnName + "\".");
               }
          }

          /// <summary>
          /// Writes the item's values to its row, making the row (with this ID) if it is missing.
          /// </summary>
          public void Save()
          {
               // System fields are left out of both the update and the insert.
               MFDBValues values = new MFDBValues();
               foreach (ColumnEntry column in columns)
                    if (!column.ColumnInfo.IsSystemField)
                         values.Add(column.Value, column.ColumnInfo.DataType, column.ColumnInfo.ColumnName);
               // An existing row is updated. A nonnegative ID without a row is inserted under that
               // same ID. A negative ID inserts without one, and id takes the value Insert
               // returns.
               if (id >= 0 && connection.IsRecordInDatabase(objectInfoWrapper.ObjectName, id))
               {
                    connection.Update(objectInfoWrapper.ObjectName, values, id);
               }
               else
               {
                    if (id >= 0)
                         values.AddInt64(id, "ID");
                    id = connection.Insert(objectInfoWrapper.ObjectName, values);
               }
          }
     }
}
