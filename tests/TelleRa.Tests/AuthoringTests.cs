using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.Help;
using Xunit;

namespace TelleRa.Tests
{
	public class AuthoringTests
	{
		[Fact]
		public void WeeklyScheduleRunsNextAtTheFollowingSlot()
		{
			Schedule schedule = new Schedule(new List<ScheduleEntry> {
				new ScheduleEntry(DayOfWeek.Monday, new TimeSpan(9, 30, 0)),
				new ScheduleEntry(DayOfWeek.Friday, new TimeSpan(17, 0, 0)) });
			// Stored with the project and read back, as a background project keeps it.
			schedule = Schedule.LoadFromBytes(schedule.GetAsBytes());

			// Wednesday 3 January 2024: Friday of the same week comes first.
			Assert.Equal(new DateTime(2024, 1, 5, 17, 0, 0), schedule.NextRunTime(new DateTime(2024, 1, 3, 12, 0, 0)));
			// Saturday: both slots of that week have passed, Monday of the next week follows.
			Assert.Equal(new DateTime(2024, 1, 8, 9, 30, 0), schedule.NextRunTime(new DateTime(2024, 1, 6, 8, 0, 0)));
		}

		[Fact]
		public void FrequencyScheduleIsDueOnceTheIntervalHasPassed()
		{
			Schedule schedule = new Schedule(30);

			Assert.True(schedule.IsItTimeToRun(null, null));
			Assert.False(schedule.IsItTimeToRun(DateTime.Now.AddMinutes(-10), DateTime.Now));
			Assert.True(schedule.IsItTimeToRun(DateTime.Now.AddMinutes(-31), DateTime.Now));
		}

		[Fact]
		public void HelpTopicIsAskedOfTheHelpSiteTheSettingNames()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(site + "/");
			listener.Start();
			string asked = null;
			listener.BeginGetContext(delegate(IAsyncResult Request)
			{
				HttpListenerContext context = listener.EndGetContext(Request);
				asked = context.Request.RawUrl;
				byte[] answer = Encoding.UTF8.GetBytes(site + "/topic.html");
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}, null);
			Utility.AppSettings.SetSetting("HelpSiteURL", site);
			try
			{
				using (frmHelp help = new frmHelp("", "", "MF_TOPIC", IntPtr.Zero, null))
				{
					help.GetHelp();
				}
				Assert.StartsWith("/gethelp.aspx?ID=MF_TOPIC&", asked);
			}
			finally
			{
				listener.Stop();
				Utility.AppSettings.RemoveSetting("HelpSiteURL");
			}
		}
	}
}
