/*
 * Holds the settings of the send email workflow function: SMTP server, port, credentials,
 * addresses, subject, body and delivery flags. GetConfig reads stored bytes and SaveToBytes writes
 * them, both through MFSerializer. Serialize always writes the version 5 layout, and the
 * deserializing constructor also accepts versions 1 to 4 by skipping or defaulting the fields
 * those versions lack.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Text;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
	#region SendEmailConfig
	/// <summary>
	/// SendEmailConfig
	/// </summary>
	public class SendEmailConfig : MFISerialize
    {
		#region Members

		public string SMTPServer;
		public string UserName;
		public string UserPassword;
		public string From;
		public string To;
		public string CC;
		public string BCC;
		public string Subject;
		public string Body;
		public int Port = 25;
		public bool UseHtml = true;
		public bool UseRelay = true;
		public bool UseSSL = false;
		public bool UseSystemDefaults = true;

		#endregion

		#region Constructors

		private SendEmailConfig()
		{
		}

		#endregion

		#region Static Methods
		/// <summary>
		/// Returns a configuration based on Parameters
		/// </summary>
		public static SendEmailConfig GetConfig(byte[] Parameters)
		{
			// Null parameters give the field defaults: port 25, HTML body, relay and system
			// defaults on, SSL off.
			if (Parameters == null)
				return new SendEmailConfig();
			SendEmailConfig config = null;
			// Data that starts with this fixed seven-byte signature has its first 11 bytes skipped
			// and is read with the serializer's second argument set to false. All other data is
			// read directly with that argument true.
			if (Parameters.Length > 6 && Parameters[0] == 6 && Parameters[1] == 77 && Parameters[2] == 70 && Parameters[3] == 83 && Parameters[4] == 49 && Parameters[5] == 46 && Parameters[6] == 48) //If they are using version 1.0, strip off the MFS10 header.  We no longer use the fancy serializer
			{
				byte[] newParams = new byte[Parameters.Length - 11];
				Array.Copy(Parameters, 11, newParams, 0, Parameters.Length - 11);
				MFSerializer serializer = new MFSerializer(newParams, false);
				config = new SendEmailConfig(serializer);
				serializer.Close();
			}
			else
			{
				// Reads with the same true argument that SaveToBytes uses when writing.
				MFSerializer serializer = new MFSerializer(Parameters, true);
				config = new SendEmailConfig(serializer);
				serializer.Close();
			}

			return config;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Serialize to bytes.
		/// </summary>
		public byte[] SaveToBytes()
		{
			// Close returns the finished bytes.
			MFSerializer serializer = new MFSerializer(true);
			Serialize(serializer);
			return serializer.Close();

		}

		#endregion

		#region Serialization

		/// <summary>
		/// Serialize. 
		/// </summary>
		public void Serialize(MFSerializer Serializer)
		{
			// Version 5 layout; the constructor below reads fields in this same order.
			Serializer.PushByte(5);	//Version
			// Null strings are written as empty strings, so a null field comes back as "" after a
			// round trip.
			Serializer.PushString(SMTPServer == null ? "" : SMTPServer);
			Serializer.PushInt32(Port);
			Serializer.PushString(UserName == null ? "" : UserName);
			Serializer.PushString(UserPassword == null ? "" : UserPassword);
			Serializer.PushBoolean(UseHtml);
			Serializer.PushBoolean(UseRelay);
			Serializer.PushString(From == null ? "" : From);
			Serializer.PushString(To == null ? "" : To);
			Serializer.PushString(Subject == null ? "" : Subject);
			Serializer.PushString(Body == null ? "" : Body);
			Serializer.PushString(CC == null ? "" : CC);
			Serializer.PushString(BCC == null ? "" : BCC);
			Serializer.PushBoolean(UseSSL);
			Serializer.PushBoolean(UseSystemDefaults);
			return;
		}
		/// <summary>
		/// DeSerialize
		/// </summary>
		public SendEmailConfig(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();		//Version Number
			// Versions 1 and 2 carry three extra bytes here, which are read and discarded.
			if (version < 3)
			{
				Serializer.GetByte();
				Serializer.GetByte();
				Serializer.GetByte();
			}
			SMTPServer = Serializer.GetString();
			Port = Serializer.GetInt32();
			UserName = Serializer.GetString();
			UserPassword = Serializer.GetString();
			// Passwords stored before version 3 are decoded with the old routine, and the next
			// save writes them in the current form.
			if (version < 3)
				UserPassword = TelleRa.DotNet.BackwardCompatibility.OldMFEncryption.Decrypt(UserPassword);
			UseHtml = Serializer.GetBoolean();
			UseRelay = Serializer.GetBoolean();
			From = Serializer.GetString();
			To = Serializer.GetString();
			Subject = Serializer.GetString();
			Body = Serializer.GetString();
			// CC and BCC exist from version 2 on; version 1 data leaves them null.
			if (version >= 2)
			{
				CC = Serializer.GetString();
				BCC = Serializer.GetString();
			}
			if (version >= 4)
				UseSSL = Serializer.GetBoolean();
			else
				UseSSL = false;
			// Data older than version 5 gets false here, unlike the field default of true; a
			// version 3 payload, for example, ends with both UseSSL and UseSystemDefaults false.
			if (version >= 5)
				UseSystemDefaults = Serializer.GetBoolean();
			else
				UseSystemDefaults = false;
			return;
		}
		#endregion
	}
	#endregion
}
