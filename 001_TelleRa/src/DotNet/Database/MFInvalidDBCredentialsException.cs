/*
 * Exception for rejected database credentials that only this assembly can construct.
 */
using System;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database {
	public class MFInvalidDBCredentialsException : Exception {
		internal MFInvalidDBCredentialsException(string Message) : base(Message) {
		}

		/// <summary>
		/// True unless the message is exactly the standard credentials text.
		/// </summary>
		public bool IsCustomMessage
		{
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this.Message != "Invalid user credentials."); }
		}
	}
}
