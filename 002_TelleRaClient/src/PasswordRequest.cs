using System;
using TelleRa.DotNet.Authoring;

namespace TelleRa.Client
{
	/// <summary>
	/// Asks the person at the screen for the password of a protected app.
	/// </summary>
	public class PasswordRequest : IRequestPassword
	{
		public string RequestPassword(LibraryTask TargetTask, ref bool RetryOnFailure)
		{
			RetryOnFailure = true;
			return frmInput.Ask(null, "App password", "The app \"" + TargetTask.Name + "\" is password protected. Password:", true);
		}
	}
}
