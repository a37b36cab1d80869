/*
 * Exception for auto-correction failures, which only its own assembly can construct.
 */
using System;

namespace TelleRa.DotNet.Workflow
{
	public class AutoCorrectException : Exception
	{
		internal AutoCorrectException(string Message) : base(Message) { }
	}
}
