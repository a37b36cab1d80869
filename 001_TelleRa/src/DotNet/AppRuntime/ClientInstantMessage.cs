/*
 * Carries one chat message as four read-only values, set once by either constructor. Serialize
 * writes them as conversation, sender, date and text, and the MFSerializer constructor reads them
 * back in that same order, so the two must change together.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// A message between users of the client: the conversation it belongs to, who sent it, when,
	/// and its text.
	/// </summary>
	public class ClientInstantMessage : MFISerialize
	{
		private string conversationID;
		private string sender;
		private DateTime sentDate;
		private string message;

		public ClientInstantMessage(string ConversationID, string Sender, DateTime SentDate, string Message)
		{
			conversationID = ConversationID;
			sender = Sender;
			sentDate = SentDate;
			message = Message;
		}

		public string ConversationID { get { return conversationID; } }
		public string Sender { get { return sender; } }
		public DateTime SentDate { get { return sentDate; } }
		public string Message { get { return message; } }

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushString(conversationID);
			Serializer.PushString(sender);
			Serializer.PushDate(sentDate);
			Serializer.PushString(message);
		}

		/// <summary>
		/// No version byte leads these fields, so this read order is the only thing that ties it to
		/// Serialize.
		/// </summary>
		public ClientInstantMessage(MFSerializer Serializer)
		{
			conversationID = Serializer.GetString();
			sender = Serializer.GetString();
			sentDate = Serializer.GetDate();
			message = Serializer.GetString();
		}
	}
}
