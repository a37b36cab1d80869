using System;

namespace TelleRa.DotNet.Licensing {
	/// <summary>
	/// Carries the failing license key alongside the message.
	/// </summary>
	public class MFLicenseException : Exception {
		/// <summary>
		/// Set once in the constructor and exposed read-only; may be null if the caller passes
		/// null.
		/// </summary>
		private string licenseKey;

		/// <summary>
		/// Creates an MFLicenseException with the specified exception message and Licensed
		/// that failed.
		/// </summary>
		/// <param name="Message">The message text for the exception.</param>
		/// <param name="LicenseKey">The Number of the license that failed.</param>
		public MFLicenseException(string Message, string LicenseKey) : base(Message)
		{
			this.licenseKey = LicenseKey;
		}

		/// <summary>
		/// The Number of the license that failed.
		/// </summary>
		public string LicenseKey
		{
			get { return this.licenseKey; }
		}
	}
}
