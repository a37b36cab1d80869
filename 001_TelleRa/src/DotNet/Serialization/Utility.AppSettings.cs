using System;
using System.IO;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet
{
	public partial class Utility
	{
		private static SettingsCollection appSettings;

		/// <summary>The application settings file, in the user's application data folder.</summary>
		public static string AppSettingsFilePath
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelleRa"), "Settings.dat");
			}
		}

		/// <summary>
		/// The application's settings, read from the settings file on first use. A missing or
		/// unreadable file gives an empty collection.
		/// </summary>
		public static SettingsCollection AppSettings
		{
			get
			{
				if (appSettings == null)
				{
					SettingsCollection settings = null;
					string path = AppSettingsFilePath;
					if (File.Exists(path))
					{
						try
						{
							MFSerializer serializer = new MFSerializer(File.ReadAllBytes(path), true);
							settings = new SettingsCollection(serializer);
							serializer.Close();
						}
						catch (Exception)
						{
							settings = null;
						}
					}
					appSettings = settings ?? new SettingsCollection();
				}
				return appSettings;
			}
		}

		/// <summary>
		/// Writes the settings file when a setting changed, or always when Force is set. HasChanges
		/// stays true if the write fails.
		/// </summary>
		public static void SaveAppSettings(bool Force)
		{
			SettingsCollection settings = AppSettings;
			if (!Force && !settings.HasChanges)
				return;

			MFSerializer serializer = new MFSerializer(true);
			settings.Serialize(serializer);
			byte[] data = serializer.Close();

			string path = AppSettingsFilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
			settings.ClearChanges();
		}
	}
}
