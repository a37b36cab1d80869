using System;
using System.Collections.Generic;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// Messages between the users of the repository: a message sent is kept in MF_MESSAGE for
	/// each user it is for, until that user's client hands it to its notification host.
	/// </summary>
	public partial class Client
	{
		/// <summary>
		/// The users a message can be sent to: login name and name of each user of MF_USER.
		/// </summary>
		public Dictionary<string, string> GetMessageUsers()
		{
			MFRecords records = connection.ExecuteReader("SELECT LOGINNAME,NAME FROM MF_USER WHERE DELETED_BY<0 ORDER BY NAME", null).GetAsRecords();
			Dictionary<string, string> users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < records.RecordCount; i++)
				users[records[i].GetString("LOGINNAME")] = records[i].GetString("NAME");
			return users;
		}

		/// <summary>
		/// Sends the message to the users (login names); the conversation is that of the sender
		/// and all of them.
		/// </summary>
		public void SendMessage(List<string> UserLogins, string Message)
		{
			List<string> members = new List<string>(UserLogins);
			if (!members.Contains(connection.UserLogin))
				members.Add(connection.UserLogin);
			members.Sort(StringComparer.OrdinalIgnoreCase);
			byte[] data = MFSerializer.Serialize(new ClientInstantMessage(string.Join(";", members.ToArray()), connection.UserLogin, DateTime.Now, Message));
			foreach (string login in UserLogins)
			{
				MFDBValues values = new MFDBValues();
				values.AddString(login, "RECIPIENT", false);
				values.AddByteArray(data, "DATA");
				connection.Insert("MF_MESSAGE", values);
			}
			CheckMessages();
		}

		/// <summary>
		/// Hands the messages waiting for the logged-in user to the notification host, oldest
		/// first.
		/// </summary>
		public void CheckMessages()
		{
			MFDBValues values = new MFDBValues();
			values.AddString(connection.UserLogin, "RECIPIENT", false);
			MFRecords records = connection.ExecuteReader("SELECT ID,DATA FROM MF_MESSAGE WHERE DELETED_BY<0 AND RECIPIENT=? ORDER BY ID", values).GetAsRecords();
			for (int i = 0; i < records.RecordCount; i++)
			{
				connection.Delete("MF_MESSAGE", records[i].GetInt64("ID"));
				ClientInstantMessage message = MFSerializer.Deserialize<ClientInstantMessage>(records[i].GetByteArray("DATA"));
				if (notificationHost != null)
					notificationHost.MessageReceived(message.ConversationID, message);
			}
		}
	}
}
