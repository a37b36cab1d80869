using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.DeviceMonitor
{
	/// <summary>
	/// An action sent to the devices of some users: a message, a sync, a log off and so on. The
	/// recipients are user logins and %groups, separated by semicolons.
	/// </summary>
	public class MFRemoteAction : MFISerialize
	{
		private ActionType actionType;
		private string recipients;
		private string message;
		private DateTime createDate;

		public MFRemoteAction(ActionType ActionType, string Recipients, string Message)
		{
			actionType = ActionType;
			recipients = Recipients;
			message = Message;
			createDate = DateTime.UtcNow;
		}

		/// <summary>
		/// A sync for every user and %group in the semicolon-separated list.
		/// </summary>
		public static MFRemoteAction CreateGetChangesAction(string UserList)
		{
			return new MFRemoteAction(ActionType.GetChanges, UserList, null);
		}

		public ActionType ActionType { get { return actionType; } }
		public string Recipients { get { return recipients; } }
		public string Message { get { return message; } }
		public DateTime CreateDate { get { return createDate; } }

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushByte((byte)actionType);
			Serializer.PushString(recipients);
			Serializer.PushBoolean(message != null);
			Serializer.PushString(message);
			Serializer.PushDate(createDate);
		}

		public MFRemoteAction(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			actionType = (ActionType)Serializer.GetByte();
			recipients = Serializer.GetString();
			bool hasMessage = Serializer.GetBoolean();
			message = Serializer.GetString();
			if (!hasMessage)
				message = null;
			createDate = Serializer.GetDate();
		}
	}
}
