using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Library.My.Resources;
	

namespace TelleRa.DotNet.Workflow
{	

	/// <summary>
	/// A function which sends email via a preconfigure SMTP server.
	/// </summary>
	public class functionSendEmail 
		: MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
	{
        System.Drawing.Bitmap icon;

		const int DEFAULT_SMTP_PORT = 25;

		/// <summary>
		/// Executes the send email function with a given configuration and execution context.
		/// </summary>
		/// <param name="Configuration">The configuration to use to send the email</param>
		/// <param name="ExecuteInfo">The context object (used to get runtime information)</param>
		/// <param name="DBConnection">A database connection (used to get information at authoring / test time)</param>
		/// <remarks>Either an ExecuteInfo or a DBConnection object is needed</remarks>
		public static void SendEmail(
			SendEmailConfig Configuration,
			WorkflowExecuteInfo ExecuteInfo,
			DBConnection DBConnection)
		{
			MailMessage message = null;
			FileInfo ticketFile = null;
			string tempDirectory = null;
			SmtpClient client = null;
			string logMessage = "";

			try
			{
				// Get configuration settings
				int port = DEFAULT_SMTP_PORT;
				string server, userName, password;
				bool useSSL = false, useRelay = true;

				if (Configuration.UseSystemDefaults)
				{
					if (ExecuteInfo == null && DBConnection == null)
					{
						throw new Exception(
							"Cannot send email as no execution information " +
							"or database connection was provided to get system defaults from.");
					}

					// The runtime context wins when both are supplied. The port is always the
					// default here; a port can still be given afterwards as SERVER:PORT in the
					// server setting.
					if (ExecuteInfo != null)
					{
						server = ExecuteInfo.GetSystemSetting<string>("EMAIL_SMTP_SERVER_NAME", "");
						port = DEFAULT_SMTP_PORT;
						useSSL = ExecuteInfo.GetSystemSetting<bool>("EMAIL_USE_SSL", false);
						useRelay = ExecuteInfo.GetSystemSetting<bool>("EMAIL_USE_RELAY_AUTHENTICATION", true);
					}
					else
					{
						server = DBConnection.SystemPreferences.GetSetting<string>("EMAIL_SMTP_SERVER_NAME", "");
						port = DEFAULT_SMTP_PORT;
						useSSL = DBConnection.SystemPreferences.GetSetting<bool>("EMAIL_USE_SSL", false);
						useRelay = DBConnection.SystemPreferences.GetSetting<bool>("EMAIL_USE_RELAY_AUTHENTICATION", true);
					}

					// Credentials are only read when relay authentication is on, so userName and
					// password are definitely assigned on every path before use.
					if (useRelay)
					{
						if (ExecuteInfo != null)
						{
							userName = ExecuteInfo.GetSystemSetting<string>("EMAIL_USER_NAME", "");
							password = ExecuteInfo.GetSystemSetting<string>("EMAIL_USER_PASSWORD", "");
						}
						else
						{
							userName = DBConnection.SystemPreferences.GetSetting<string>("EMAIL_USER_NAME", "");
							password = DBConnection.SystemPreferences.GetSetting<string>("EMAIL_USER_PASSWORD", "");
						}
					}
					else
					{
						userName = "";
						password = "";
					}
				}
				else
				{
					server = Configuration.SMTPServer;
					port = Configuration.Port;
					useRelay = Configuration.UseRelay;
					userName = Configuration.UserName;
					password = Configuration.UserPassword;
					useSSL = Configuration.UseSSL;
				}


				// Message Contents
				string body = Configuration.Body;
				string subject = Configuration.Subject;
				string recipients = Configuration.To;
				string sender = Configuration.From;
				string cc = Configuration.CC;
				string bcc = Configuration.BCC;

				

				// Replace step references in recipients with runtime data.  These cannot
				// be replaced at design time as the runtime context is needed.
				if (ExecuteInfo != null)
				{
					// Server, user name and password are only converted when they hold a step
					// reference, so literal values pass through unchanged.
					if (Utility.IsStep(server))
					{
						server = ExecuteInfo.ConvertStepReferencesOnText(server, true);
					}
					if (Utility.IsStep(userName))
					{
						userName = ExecuteInfo.ConvertStepReferencesOnText(userName, true);
					}
					if (Utility.IsStep(password))
					{
						password = ExecuteInfo.ConvertStepReferencesOnText(password, true);
					}
					subject = ExecuteInfo.ConvertStepReferencesOnText(subject, true);
					recipients = ExecuteInfo.ConvertStepReferencesOnText(recipients, true);
					sender = ExecuteInfo.ConvertStepReferencesOnText(sender, true);
					cc = ExecuteInfo.ConvertStepReferencesOnText(cc, true);
					bcc = ExecuteInfo.ConvertStepReferencesOnText(bcc, true);
				}


				// Support specifying the port in the SMTP Server in format SERVER:PORT
				if (server.IndexOf(":") > 0)
				{
					try
					{
						port = Convert.ToInt32(server.Substring(server.LastIndexOf(":") + 1,
						                                        server.Length -
						                                        (server.LastIndexOf(":") + 1)));
						server = server.Substring(0, server.LastIndexOf(":"));
					}
					catch
					{
					}
				}

				// Create the message
				client = new SmtpClient(server);
				// The log text is built as setup proceeds, so an error message shows how far
				// configuration got.
				client.Port = port;
				logMessage = "SMTP Server \"" + server + "\", Port " + port;


				// Trim needs non-null To, From, CC and BCC values. A null value throws here and is
				// reported as a setup error.
				recipients = recipients.Trim();
				sender = sender.Trim();
				cc = cc.Trim();
				bcc = bcc.Trim();

				// If a debug test is being done, then we need to make sure
				// that the inputs to the debug don't have steps in them.
				// If they are, there would be an error, but because we use
				// a try-catch, it would send email.  This shouldn't happen
				// because we don't allow steps to be chosen as input values
				// when using the debugger.
				if (ExecuteInfo == null)
				{
					string[] toStepReferences = TelleRa.DotNet.Utility.GetStepReferences(recipients);
					string[] fromStepReferences = TelleRa.DotNet.Utility.GetStepReferences(sender);
					string[] ccStepReferences = TelleRa.DotNet.Utility.GetStepReferences(cc);
					string[] bccStepReferences = TelleRa.DotNet.Utility.GetStepReferences(bcc);

					if (toStepReferences != null && toStepReferences.Length > 0)
					{
						throw new Exception(
							"The \"to\" list of recipients contains one or more step references.  You cannot " +
							"send a test email with step references in this field as this information is provided at " +
							"runtime.  To test email configurations with step references, run your app in the Test Site.");
					}

					if (fromStepReferences != null && fromStepReferences.Length > 0)
					{
						throw new Exception(
							"The \"from\" list of senders contains one or more step references.  You cannot " +
							"send a test email with step references in this field as this information is provided at " +
							"runtime.  To test email configurations with step references, run your app in the Test Site.");
					}

					if (ccStepReferences != null && ccStepReferences.Length > 0)
					{
						throw new Exception(
							"The \"cc\" list of recipients contains one or more step references.  You cannot " +
							"send a test email with step references in this field as this information is provided at " +
							"runtime.  To test email configuration with step references, run your app in the Test Site.");
					}

					if (bccStepReferences != null && bccStepReferences.Length > 0)
					{
						throw new Exception(
							"The \"bcc\" list of recipients contains one or more step references.  You cannot " +
							"send a test email with step references in this field as this information is provided at " +
							"runtime.  To test email configuration with step references, run your app in the Test Site.");
					}
				}

				// The body is left empty at this point because attachment references still have to
				// be removed from it before it is set.
				message = new MailMessage(sender, recipients, subject, "");

				// Add more recipients
				if (cc != null && cc.Length > 0)
				{
					// CC and BCC may hold several comma-separated addresses, which
					// MailAddressCollection.Add parses.
					message.CC.Add(cc);
				}
				if (bcc != null && bcc.Length > 0)
				{
					message.Bcc.Add(bcc);
				}

				// Attachments from binary step values, if any
				if (ExecuteInfo != null)
				{
					try
					{
						// Every step referenced in the body is a possible attachment. Only
						// non-empty Blob values become files; all other references stay in the
						// body for text substitution.
						string[] stepReferences = TelleRa.DotNet.Utility.GetStepReferences(body);
						
						// Create a unique temporary directory to write the attachment to
						tempDirectory = System.IO.Path.GetTempPath() +
						                System.Guid.NewGuid().ToString();

						System.IO.Directory.CreateDirectory(tempDirectory);

						foreach (string stepReference in stepReferences)
						{
							ResultValue resultValue = ExecuteInfo.GetResultValue(stepReference);

							if (resultValue != null && !resultValue.IsNull &&
							    resultValue.ValueType == ResultValueType.Blob)
							{
								ResultBlobValue value = (ResultBlobValue) resultValue.GetValueAsObject();

								if (value != null && value.Length != 0)
								{
									string fileName = "";
									
									// File results keep their own file name. Other blobs are named
									// after the step, plus the extension if there is one, e.g.
									// "Photo" with extension "jpg" becomes "Photo.jpg".
									if (ExecuteInfo.GetResultType(stepReference) == ResultType.File)
									{
										// File attachments will come with a filename not stepname
										fileName = value.FullFileName;
									}
									else
									{
										fileName = stepReference;
										
										if (value.Extension != null && value.Extension.Length > 0)
										{
											fileName = fileName + "." + value.Extension;
										}
									}
									
									// Some characters that aren't legal file characters in Windows
									// will cause an error.  Let's clean them up.
									fileName = fileName.Replace("/", "").Replace("\\", "")
														.Replace("?", "").Replace("*", "")
														.Replace(":", "").Replace("\"", "")
														.Replace("<", "").Replace(">", "");
									
									// The file is written before the Attachment is created,
									// because Attachment opens the path. The message must be
									// disposed before the directory is deleted, to release those
									// file handles.
									value.SaveToFile(tempDirectory + "\\" + fileName);
									message.Attachments.Add(new System.Net.Mail.Attachment(tempDirectory + "\\" + fileName));

									// Remove attachments from body as they shouldn't appear inline
									body = body.Replace("{S:" + stepReference + "}", "");
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any failure while building attachments is wrapped with the
						// attachment-specific text, then wrapped again by the outer catch.
						throw new Exception(
							"Send Email Function: Internal error while generating attachment(s) to email: " +
							ex.Message);
					}
					
					// Replace any step values in the message body
					// with their text values in the execution context.
					body = ExecuteInfo.ConvertStepReferencesOnText(body, true);
				}

				message.Body = body;
				message.IsBodyHtml = Configuration.UseHtml;

				// Relay with login
				if (useRelay)
				{
					// Credentials are only set with relay on. Otherwise the client sends without
					// NetworkCredential.
					client.Credentials = new NetworkCredential(userName,
					                                           password);
					logMessage += ", Relaying as user \"" + userName + "\"";
				}
				else
				{
					logMessage += ", No relay authentication";
				}

				// SSL
				if (useSSL)
				{
					client.EnableSsl = true;
					logMessage += ", Using SSL";
				}
				else
				{
					logMessage += ", Not using SSL";
				}
			}
			catch (Exception ex)
			{
				//if the error is a ThreadAbortException, we don't want to use the try/catch to construct a new exception.
				if (ex is ThreadAbortException)
					throw;

				if (ExecuteInfo == null)
				{
					// Test sends show only the inner message. Runtime failures include the log
					// text and the full exception with its stack.
					throw new Exception(
						"Send Test Email Error:\r\n\r\n" +
						ex.Message);
				}
				else
				{
					throw new Exception(
						"Send Email Function: (" + logMessage + ") Internal error setting up message. " +
						"Error message: " + ex.ToString());
				}
			}

			try
			{
				// This is outside the setup try, so setup errors and delivery errors are reported
				// with different wording.
				client.Send(message);
			}
			catch (Exception ex)
			{
				string errorMessage = getAllExceptionMessages(ex, "Send Email Function: (" + logMessage + ") Failed to send email. Error message:");

				// The second argument marks whether the failure came from a thread abort.
				WorkflowException workflowException = new WorkflowException(errorMessage, 
				                                                            ex is ThreadAbortException);

				throw workflowException;
			}
			finally
			{
				try
				{
					// Each step is in one try with an empty catch, so a failed cleanup never hides
					// the send result. Disposing first releases attachment files so the directory
					// delete can succeed.
					if (message != null)
					{
						message.Dispose();
					}

					if (ticketFile != null)
					{
						System.IO.File.Delete(ticketFile.FullName);
						System.IO.Directory.Delete(ticketFile.DirectoryName);
					}
					
					if (tempDirectory != null)
					{
						System.IO.Directory.Delete(tempDirectory, true);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// This method goes through all the inner exceptions to extract the full message of the exception
		/// , including all the inner exception messages.
		/// </summary>
		/// <param name="ex">The exception to extract the messages from</param>
		/// <param name="message">The seed message.  Usually a message about the error to add to"</param>
		/// <returns></returns>
		private static string getAllExceptionMessages(Exception ex, string message)
		{
			// Messages are appended outermost first, each on a new line after the seed text.
			message += "\r\n" + ex.Message;

			if(ex.InnerException != null)
			{
				message = getAllExceptionMessages(ex.InnerException, message);
			}

			return message;
		}

		/// <summary>
		/// Executes the send email function with a given configuration and execution context.
		/// </summary>
		/// <param name="ExecutionInfo">The context object (used to get runtime information)</param>
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			SendEmailConfig conf = 
				SendEmailConfig.GetConfig(ExecutionInfo.Parameters);

			try
			{
				SendEmail(conf, ExecutionInfo, null);
			}
			catch (Exception e)
			{
				// This wraps again, so the final message has both prefixes.
				throw new WorkflowException("Send Email function failed: " + e.Message, 
				                                      e is ThreadAbortException);
			}

			return new WorkflowOperation(WorkflowOperationType.ProcessNext);
		}

		public string DisplayName
		{
			get
			{
				return "Send Email (Windows only)";
			}
		}

		public string GetConfigSummary(Authoring.LibraryWorkflow Workflow)
		{
			SendEmailConfig config = SendEmailConfig.GetConfig(Workflow.Parameters);
			return "Send email to " + config.To + ". Subject: " + config.Subject;
		}

		public WorkflowEventType SupportedEvent
		{
			get
			{
				return WorkflowEventType.IOCompletion;
			}
		}

		public string UniqueID
		{
			get
			{
				// The identity of this function type. Changing it would break workflows that
				// already use it.
				return "{430B0974-7B27-49b2-B119-405A7FC7214F}";
			}
		}

		public System.Drawing.Bitmap Icon
		{
			get
			{
				try
				{
					if (icon == null)
					{
						icon = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.Email.png"));
					}
				}
				catch
				{
				}

                return icon;
			}
		}

		public string Category
		{
			get
			{
				return "Advanced";
			}
		}

		public string Description
		{
			get
			{
				return "Sends an email through an SMTP server.  Windows only.";
			}
		}

		public string Author
		{
			get
			{
				return "TelleRa";
			}
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating)
		{
			SendEmailConfig parameters = 
				SendEmailConfig.GetConfig(Workflow.Parameters);

			if (Validating)
			{
				// Confirm valid step references
				AuthoringUtility.ConfirmStepReferences(
					parameters.Body, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.To,Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.From, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.Subject, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.CC, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.BCC, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.SMTPServer, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.UserName, Workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(
					parameters.UserPassword, Workflow.ParentTask, true);
				
				
				// Confirm that if they want to use system defaults, that there is some default
				// configured in the system settings.
				if (parameters.UseSystemDefaults &&
					!Workflow.DBConnection.SystemPreferences.HasSetting("EMAIL_SMTP_SERVER_NAME"))
				{
					throw new WorkflowValidationException(
						"The Send Email workflow is configured to use the default email server set " +
						"up in the System Settings, however, there isn't one set.  " +
						"The workflow cannot send email.", false);
				}

				
				return true;
			}
			
			// Both the OK and the Cancel result dispose the dialog through the using block.
			using (frmSendEmailConfigure configurer = 
				new frmSendEmailConfigure(Workflow, 
				                          parameters))
			{
				if (configurer.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				{
					return false;
				}
				
				return true;
			}
		}

		public void AutoCorrect(
			ChangeType Change,
			LibraryWorkflow Workflow,
			object Source,
			object Target)
		{
			// StepDeleted and UpgradeParameters still fall through and re-save the parameters,
			// which rewrites them in the current format without changing any references.
			if (Change != ChangeType.StepRenamed &&
				Change != ChangeType.StepDeleted &&
				Change != ChangeType.UpgradeParameters)
				return;

			SendEmailConfig parameters =
				SendEmailConfig.GetConfig(Workflow.Parameters);

			if (Change == ChangeType.StepRenamed)
			{
				parameters.Body = AuthoringUtility.UpdateStepReferences(
					parameters.Body, Source.ToString(), Target.ToString());
				
				parameters.To = AuthoringUtility.UpdateStepReferences(
					parameters.To, Source.ToString(), Target.ToString());
				
				parameters.From = AuthoringUtility.UpdateStepReferences(
					parameters.From, Source.ToString(), Target.ToString());
				
				parameters.Subject = AuthoringUtility.UpdateStepReferences(
					parameters.Subject, Source.ToString(), Target.ToString());
				
				parameters.CC = AuthoringUtility.UpdateStepReferences(
					parameters.CC, Source.ToString(), Target.ToString());
				
				parameters.BCC = AuthoringUtility.UpdateStepReferences(
					parameters.BCC, Source.ToString(), Target.ToString());
				
				parameters.SMTPServer = AuthoringUtility.UpdateStepReferences(
					parameters.SMTPServer, Source.ToString(), Target.ToString());
				
				parameters.UserName = AuthoringUtility.UpdateStepReferences(
					parameters.UserName, Source.ToString(), Target.ToString());
				
				parameters.UserPassword = AuthoringUtility.UpdateStepReferences(
					parameters.UserPassword, Source.ToString(), Target.ToString());
			}

			Workflow.Parameters = parameters.SaveToBytes();
		}

		public void GetReferences(
			LibraryWorkflow Workflow,
			TaskReferences References)
		{
			SendEmailConfig parameters =
				SendEmailConfig.GetConfig(Workflow.Parameters);
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.From));
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.To));
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.Subject));
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.Body));
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.CC));
			
			References.AddSteps(
				Utility.GetStepReferences(parameters.BCC));


			// The server and credential fields are ignored when system defaults are used, so their
			// step references are not reported.
			if (!parameters.UseSystemDefaults)
			{
				References.AddSteps(
					Utility.GetStepReferences(parameters.SMTPServer));

				References.AddSteps(
					Utility.GetStepReferences(parameters.UserName));

				References.AddSteps(
					Utility.GetStepReferences(parameters.UserPassword));
			}
		}

		public System.Drawing.Bitmap GetConfigDialogSnapshot(Authoring.LibraryWorkflow Workflow)
		{
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmSendEmailConfigure(Workflow, SendEmailConfig.GetConfig(Workflow.Parameters)));
		}

		
	}
	
}
