/*
 * Exception for workflow validation problems. It carries whether the problem is only a warning,
 * the workflow event and the zero-based line number, and, through the internal constructor, the
 * task or step it came from. ToString builds the user-facing text. It gives a short "General"
 * message when no source is known. Otherwise it writes a sentence naming the event, the one-based
 * line and the source, and errors add that the app cannot be saved.
 */
using System;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public class WorkflowValidationException : Exception
    {
		/// <summary>
		/// Zero-based; -1 means unknown and is shown as "(Unavailable)".
		/// </summary>
		int workflowLineNumber = -1;
		string stepName = null;
        string message = null;
        string sourceName = null;
		bool warning = false;
		WorkflowEventType sourceEvent;

		internal WorkflowValidationException(object Source, WorkflowEventType SourceEvent, int WorkflowLineNumber, string Message, bool Warning)
        {
            // Only tasks and steps get a source name; any other source leaves sourceName null, so
            // ToString falls back to the short "General" form.
            if (Source is LibraryTask)
            {
                sourceName = "app \"" + ((LibraryTask)Source).Name + "\"";
                stepName = null;
            }
            else if (Source is LibraryStep)
            {
                stepName = ((LibraryStep)Source).StepName;
                sourceName = "step \"" + stepName + "\"";
            }
            else
                sourceName = null;
            sourceEvent = SourceEvent;
            stepName = StepName;
            workflowLineNumber = WorkflowLineNumber;
            message = Message;
			warning = Warning;
        }
		/// <summary>
		/// Public constructors set no source, so ToString gives "General Error: ..." or "General
		/// Warning: ...".
		/// </summary>
		public WorkflowValidationException(string Message, bool Warning)
		{
			message = Message;
			warning = Warning;
		}
		public WorkflowValidationException(string Message)
			: this(Message, false)
		{
		}

		public string StepName
		{
			get
			{
				return stepName;
			}
		}
		public int WorkflowLineNumber
		{
			get
			{
				return workflowLineNumber;
			}
		}
		public override string Message
		{
			get
			{
				return message;
			}
		}
		public bool Warning
		{
			get
			{
				return warning;
			}
		}
		public WorkflowEventType WorkflowEvent
		{
			get
			{
				return sourceEvent;
			}
		}

        public override string ToString()
        {
            if (sourceName == null)
            {
                if (warning)
                    return "General Warning: " + message;
                return "General Error: " + message;
            }
			string EventName = EnumDescription<WorkflowEventType>.GetDisplayName(sourceEvent);
			string LineNumber = Convert.ToInt32(workflowLineNumber + 1).ToString();
			if (workflowLineNumber < 0)
				LineNumber = "(Unavailable)";
            string ReturnValue = null;
            if (warning)
            {
                // A null message gives the "unspecified" wording with no detail text after the
                // blank lines.
                if (message == null)
                    ReturnValue = "An unspecified warning has occurred while validating " + EventName + " workflow line " + LineNumber +
                        " on " + sourceName + ".\r\n\r\n";
                else
                    ReturnValue = "A warning has occurred while validating " + EventName + " workflow line " + LineNumber + " on " + sourceName +
                        ".\r\n\r\n" + message;
            }
            else
            {
                if (message == null)
                    ReturnValue = "An unspecified error has occurred while validating " + EventName + " workflow line " + LineNumber +
                        " on " + sourceName + ".  The app cannot be saved until this is corrected.\r\n\r\n";
                else
                    ReturnValue = "An error has occurred while validating " + EventName + " workflow line " + LineNumber + " on " + sourceName +
                        ".  The app cannot be saved until this is corrected.\r\n\r\n" + message;
            }
            return ReturnValue;
        }
    }
}
