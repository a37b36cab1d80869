/*
 * Drives DBConnection against a SQLite file that is unique to each test instance. The tests cover
 * insert, update and soft delete, credential checks, transactions, saved preferences, moving a
 * table and a row to a second database through MFSerializer, unlicensed gates, and criteria step
 * references. Open always reuses the one file path, so a test that opens twice sees what the first
 * connection left behind. Dispose deletes the file afterwards.
 */
using System;
using System.IO;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Licensing;
using TelleRa.DotNet.Serialization;
using Xunit;

namespace TelleRa.Tests
{
	public class DatabaseTests : IDisposable
	{
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaDatabaseTests-" + Guid.NewGuid().ToString("N") + ".db");

		private DBConnection Open(string Password)
		{
			return new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", Password);
		}

		public void Dispose()
		{
			if (File.Exists(file))
				File.Delete(file);
		}

		/// <summary>
		/// Reads every column of the MF_SERVER row with the given ID. The row is still returned
		/// after Delete, which the soft-delete checks rely on.
		/// </summary>
		private static MFRecords ReadServer(DBConnection Connection, long ID)
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(ID, "ID");
			return Connection.ExecuteReader("SELECT * FROM MF_SERVER WHERE ID=?", values).GetAsRecords();
		}

		[Fact]
		public void InsertUpdateAndSoftDeleteReadBack()
		{
			using (DBConnection connection = Open("secret"))
			{
				MFDBValues values = new MFDBValues();
				values.AddString("first", "NAME", false);
				values.AddByteArray(new byte[] { 1, 2, 3 }, "CONFIGURATION");
				// Insert returns the new ID and fills the audit columns itself. CREATED_BY becomes
				// the connection's user, and DELETED_BY starts below zero until Delete sets it.
				long id = connection.Insert("MF_SERVER", values);

				MFRecords records = ReadServer(connection, id);
				Assert.Equal(1, records.RecordCount);
				// Column names are looked up regardless of case: "name" here and "NAME" elsewhere
				// both work.
				Assert.Equal("first", records[0].GetString("name"));
				Assert.Equal(new byte[] { 1, 2, 3 }, records[0].GetByteArray("CONFIGURATION"));
				Assert.Equal(connection.UserID, records[0].GetInt64("CREATED_BY"));
				Assert.True(records[0].GetInt64("DELETED_BY") < 0);

				values = new MFDBValues();
				values.AddString("second", "NAME", false);
				connection.Update("MF_SERVER", values, id);
				Assert.Equal("second", ReadServer(connection, id)[0].GetString("NAME"));

				// Delete keeps the row and only stamps DELETED_BY with the user. That is why one
				// record is still read back and IsRecordInDatabase still reports it.
				connection.Delete("MF_SERVER", id);
				records = ReadServer(connection, id);
				Assert.Equal(1, records.RecordCount);
				Assert.Equal(connection.UserID, records[0].GetInt64("DELETED_BY"));
				Assert.True(connection.IsRecordInDatabase("MF_SERVER", id));
			}
		}

		[Fact]
		public void WrongPasswordRefused()
		{
			// The first open creates the database with the password secret.
			using (Open("secret"))
			{
			}
			// A later open with the wrong password throws the credentials exception carrying its
			// built-in message, not a custom one. The right password still connects afterwards.
			MFInvalidDBCredentialsException refused = Assert.Throws<MFInvalidDBCredentialsException>(() => Open("wrong"));
			Assert.False(refused.IsCustomMessage);
			using (DBConnection again = Open("secret"))
				Assert.True(again.Connected);
		}

		[Fact]
		public void RolledBackTransactionLeavesNothing()
		{
			using (DBConnection connection = Open("secret"))
			{
				Assert.True(connection.BeginTransaction());
				// A second BeginTransaction returns false while one is already open.
				Assert.False(connection.BeginTransaction());
				MFDBValues values = new MFDBValues();
				values.AddString("gone", "NAME", false);
				long id = connection.Insert("MF_SERVER", values);
				connection.LogMessage("gone", TelleRa.Database.MessageSource.Other, TelleRa.Database.MessageSeverity.Information, "");
				// Rollback undoes both the insert and the log line written inside the transaction.
				// ExecuteSingleValue then yields null, because MF_LOG has no row.
				connection.RollbackTransaction();

				Assert.False(connection.IsRecordInDatabase("MF_SERVER", id));
				Assert.Null(connection.ExecuteSingleValue("SELECT ID FROM MF_LOG", null, true));
			}
		}

		[Fact]
		public void UserPreferencesSavedOnClose()
		{
			// The preference set on the first connection is saved when that connection is
			// disposed, and the next connection reads it back. It lands in the user preferences,
			// not the system ones.
			using (DBConnection connection = Open("secret"))
				connection.UserPreferences.SetSetting("SelectedThemeIndex", 3);
			using (DBConnection connection = Open("secret"))
			{
				Assert.Equal(3, connection.UserPreferences.GetSetting<int>("SelectedThemeIndex", 0));
				Assert.False(connection.SystemPreferences.HasSetting("SelectedThemeIndex"));
			}
		}

		[Fact]
		public void ObjectAndItemCarriedToAnotherDatabase()
		{
			string otherFile = file + ".other.db";
			try
			{
				byte[] package;
				using (DBConnection source = Open("secret"))
				{
					// The new table carries the same ID and audit columns that MF_SERVER rows
					// show. Insert stamps the row in the same way.
					source.ExecuteNonQuery("CREATE TABLE CUSTOMER (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME VARCHAR(50), CREATE_DATE DATETIME, LAST_UPDATE DATETIME, " +
						"CREATED_BY INTEGER, LAST_UPDATED_BY INTEGER, DELETED_BY INTEGER)", null, false);
					MFDBValues values = new MFDBValues();
					values.AddString("Ada", "NAME", false);
					long id = source.Insert("CUSTOMER", values);
					// HasObject finds the table even though its name is given in lower case.
					Assert.True(source.HasObject("customer"));

					// The source connection goes in as named context, followed by the table
					// definition and then one row. The reader must take them back in that same
					// order.
					MFSerializer writer = new MFSerializer(false);
					writer.AddContext("DBCONNECTION", source);
					writer.PushObject(new ObjectDefinition(source, "CUSTOMER"));
					writer.PushObject(new ItemEntry(source, "CUSTOMER", id));
					package = writer.Close();
				}

				using (DBConnection target = new DBConnection(TelleRa.Database.DBType.SQLite, otherFile, "", "", "", "admin", "other"))
				{
					// The reader needs the target connection in its context. The definition gets
					// MakeNew before Save, and the row is saved only after its table exists in the
					// target.
					MFSerializer reader = new MFSerializer(package, false);
					reader.AddContext("DBCONNECTION", target);
					ObjectDefinition definition = new ObjectDefinition(reader);
					definition.MakeNew();
					definition.Save(null);
					ItemEntry item = new ItemEntry(reader);
					item.Save();

					Assert.Equal("Ada", new ItemEntry(target, "CUSTOMER", item.ID).Name);
					// The column size of 50 from VARCHAR(50) must survive the trip.
					Assert.Equal(50, target.GetObjectInfo("CUSTOMER", true)["NAME"].DataSize);
				}
			}
			finally
			{
				if (File.Exists(otherFile))
					File.Delete(otherFile);
			}
		}

		[Fact]
		public void UnlicensedGateRefused()
		{
			using (DBConnection connection = Open("secret"))
			{
				// A new database has an empty licence key. The advanced pack is unavailable, there
				// are no server machine licences, and saving a project is refused.
				LicenseInfo licence = connection.LicenseInfo;
				Assert.Equal("", licence.LicenseKey);
				Assert.False(licence.IsFeatureAvailable(SKUS.AdvancedWorkflowPack));
				Assert.Equal(0, licence.GetSKUInstanceCount(SKUS.ServerMachineLicense));
				Assert.False(licence.CanSaveProject(connection, -1, new System.Collections.Generic.List<long> { 1 }));
			}
		}

		[Fact]
		public void CriteriaListsEachStepReferenceOnce()
		{
			// Step references are collected across both conditions in order of first appearance,
			// each name only once. Login comes first, then First, and the second Login is dropped.
			MFCriteria criteria = new MFCriteria(null, "MF_USER", "LOGIN", "==", "{S:Login}");
			criteria.AddCondition("ID", ">", "{S:First}{S:Login}");
			Assert.Equal(new string[] { "Login", "First" }, criteria.GetStepReferences());
		}
	}
}
