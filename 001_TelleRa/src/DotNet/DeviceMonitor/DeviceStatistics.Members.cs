/*
 * A snapshot of the last report from one device, exposed through read-only properties and changed
 * only by construction. The copy constructor copies each of the twelve fields. Serialize and the
 * serializer constructor write and read them in the same order after a version byte. The login
 * carries a presence flag so a null login survives a round trip. AgeInMinutes derives the time
 * since the report from lastUpdate.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.DeviceMonitor
{
	/// <summary>
	/// What a device last reported to the monitor: the device, its user, its state and where it
	/// was.
	/// </summary>
	public partial class DeviceStatistics
	{
		private string deviceID;
		private string deviceName;
		private string oemInfo;
		private long lastUserID;
		private string userLogin;
		private DateTime lastUpdate;
		private DeviceStatus lastStatus;
		private bool isVirtualDevice;
		private GPSState gpsState;
		private double latitude;
		private double longitude;
		private DateTime lastGPSCapturedDate;

		/// <summary>
		/// A field-by-field copy; all fields are strings or value types, so the copy shares nothing
		/// mutable with Source.
		/// </summary>
		public DeviceStatistics(DeviceStatistics Source)
		{
			deviceID = Source.deviceID;
			deviceName = Source.deviceName;
			oemInfo = Source.oemInfo;
			lastUserID = Source.lastUserID;
			userLogin = Source.userLogin;
			lastUpdate = Source.lastUpdate;
			lastStatus = Source.lastStatus;
			isVirtualDevice = Source.isVirtualDevice;
			gpsState = Source.gpsState;
			latitude = Source.latitude;
			longitude = Source.longitude;
			lastGPSCapturedDate = Source.lastGPSCapturedDate;
		}

		public string DeviceID { get { return deviceID; } }
		public string DeviceName { get { return deviceName; } }
		public string OEMInfo { get { return oemInfo; } }
		public long LastUserID { get { return lastUserID; } }
		public string UserLogin { get { return userLogin; } }
		public DateTime LastUpdate { get { return lastUpdate; } }
		public DeviceStatus LastStatus { get { return lastStatus; } }
		public bool IsVirtualDevice { get { return isVirtualDevice; } }
		public GPSState GPSState { get { return gpsState; } }
		public double Latitude { get { return latitude; } }
		public double Longitude { get { return longitude; } }
		public DateTime LastGPSCapturedDate { get { return lastGPSCapturedDate; } }

		/// <summary>
		/// Whole minutes since the device last reported.
		/// </summary>
		public int AgeInMinutes
		{
			// ToUniversalTime leaves a Utc value as it is and converts Local and Unspecified ones
			// as local time; the cast truncates toward zero, so 5.9 minutes gives 5 and a future
			// lastUpdate gives a negative age.
			get { return (int)DateTime.UtcNow.Subtract(lastUpdate.ToUniversalTime()).TotalMinutes; }
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushString(deviceID);
			Serializer.PushString(deviceName);
			Serializer.PushString(oemInfo);
			Serializer.PushInt64(lastUserID);
			// The flag goes before the string so the reader can restore null, whatever GetString
			// returns for it.
			Serializer.PushBoolean(userLogin != null);
			Serializer.PushString(userLogin);
			Serializer.PushDate(lastUpdate);
			// The status and the GPS state are each written as a single byte, so their values must
			// stay within 0 to 255 to round-trip.
			Serializer.PushByte((byte)lastStatus);
			Serializer.PushBoolean(isVirtualDevice);
			Serializer.PushByte((byte)gpsState);
			Serializer.PushDouble(latitude);
			Serializer.PushDouble(longitude);
			Serializer.PushDate(lastGPSCapturedDate);
		}

		public DeviceStatistics(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			deviceID = Serializer.GetString();
			deviceName = Serializer.GetString();
			oemInfo = Serializer.GetString();
			lastUserID = Serializer.GetInt64();
			// The flag and the string are always read in that order, then the flag decides whether
			// the login is kept or becomes null.
			bool hasLogin = Serializer.GetBoolean();
			userLogin = Serializer.GetString();
			if (!hasLogin)
				userLogin = null;
			lastUpdate = Serializer.GetDate();
			lastStatus = (DeviceStatus)Serializer.GetByte();
			isVirtualDevice = Serializer.GetBoolean();
			gpsState = (GPSState)Serializer.GetByte();
			latitude = Serializer.GetDouble();
			longitude = Serializer.GetDouble();
			lastGPSCapturedDate = Serializer.GetDate();
		}
	}
}
