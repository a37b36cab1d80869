using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.BackwardCompatibility
{
	/// <summary>
	/// Reversible encoding of an app password as it is stored with the app: the text is written
	/// through a protected serializer and kept as base64.
	/// </summary>
	internal static class OldCrypto
	{
		public static string Encrypt2(string Text)
		{
			MFSerializer	ser = new MFSerializer(true);
			ser.PushString(Text);
			return Convert.ToBase64String(ser.Close());
		}

		public static string Decrypt2(string Text)
		{
			MFSerializer	ser = new MFSerializer(Convert.FromBase64String(Text), true);
			try
			{
				return ser.GetString();
			}
			finally
			{
				ser.Close();
			}
		}
	}
}
