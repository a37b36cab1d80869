/*
 * Holds the settings of the device tracking map and turns them into a versioned byte stream and
 * back. Serialize writes a version byte, then each field in a fixed order, with a 0 or 1 byte
 * before each marker settings block. The serializer constructor reads the same order and uses the
 * version byte to skip fields that older streams lack, so those fields keep their defaults.
 * GetConfig and SaveToBytes wrap both directions for callers that keep the settings as a byte
 * array.
 */
using System;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    public class GPSTrackingConfig : MFISerialize
    {
        // VERSION = 4
        public int GPSAge = 5;
        public int RefreshRate = 15;
        /// <summary>
        /// Holds a step name, or empty when none is set; empty is also the default for a null
        /// configuration.
        /// </summary>
        public string ReloadStep = "";
        public int ReloadRate = 60;
        public string CustomerKey = "";
        public GPSTrackingMarkerSettings DeviceMarkerSettings;
        public GPSTrackingMarkerSettings StaticMarkerSettings;
        /// <summary>
        /// The center coordinates are kept as text so they can hold step references, which the map
        /// function confirms during validation.
        /// </summary>
        public string CenterLatitude = "";
        public string CenterLongitude = "";
        public bool EditVisible = true;
        public bool EditColor = true;
        public bool EditStyle = true;
        /// <summary>
        /// 640 by 640 is also what the reader assigns to streams older than version 3, so new and
        /// upgraded settings agree.
        /// </summary>
        public System.Drawing.Size MapSize = new System.Drawing.Size(640, 640);
        public bool UseSystemSettings = true;
        public string GoogleAPIKey = "";
        public string GoogleSecretSigningKey = "";

        public void Serialize(MFSerializer Serializer)
        {
            // Writing 4 here must change together with the version checks in the constructor.
            // CustomerKey goes out before ReloadStep, unlike the field order, and the reader must
            // keep that same order.
            Serializer.PushByte(4);
            Serializer.PushInt32(GPSAge);
            Serializer.PushInt32(RefreshRate);
            Serializer.PushString(CustomerKey);
            Serializer.PushString(ReloadStep);
            Serializer.PushInt32(ReloadRate);
            // The presence byte lets a null marker block round-trip: 0 is written with nothing
            // after it, and 1 is followed by the block itself.
            if (DeviceMarkerSettings == null)
            {
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                DeviceMarkerSettings.Serialize(Serializer);
            }
            if (StaticMarkerSettings == null)
            {
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                StaticMarkerSettings.Serialize(Serializer);
            }

            Serializer.PushString(CenterLatitude);
            Serializer.PushString(CenterLongitude);
            Serializer.PushBoolean(EditVisible);
            Serializer.PushBoolean(EditColor);
            Serializer.PushBoolean(EditStyle);
            Serializer.PushInt32(MapSize.Width);
            Serializer.PushInt32(MapSize.Height);
            Serializer.PushBoolean(UseSystemSettings);
            Serializer.PushString(GoogleAPIKey);
            Serializer.PushString(GoogleSecretSigningKey);
        }

        public GPSTrackingConfig(MFSerializer Serializer)
        {
            // Field initializers have already run, so any field skipped below keeps its default.
            // For example, a version 2 stream fills everything through EditStyle, then gets a 640
            // by 640 MapSize, UseSystemSettings true and empty Google keys.
            byte Version = Serializer.GetByte();
            GPSAge = Serializer.GetInt32();
            RefreshRate = Serializer.GetInt32();
            CustomerKey = Serializer.GetString();
            ReloadStep = Serializer.GetString();
            ReloadRate = Serializer.GetInt32();
            // Only the byte value 1 means a block follows; any other value is read as absent.
            if (Serializer.GetByte() == 1)
            {
                DeviceMarkerSettings = new GPSTrackingMarkerSettings(Serializer);
            }
            else
            {
                DeviceMarkerSettings = null;
            }
            if (Serializer.GetByte() == 1)
            {
                StaticMarkerSettings = new GPSTrackingMarkerSettings(Serializer);
            }
            else
            {
                StaticMarkerSettings = null;
            }
            if (Version >= 2)
            {
                CenterLatitude = Serializer.GetString();
                CenterLongitude = Serializer.GetString();
                EditVisible = Serializer.GetBoolean();
                EditColor = Serializer.GetBoolean();
                EditStyle = Serializer.GetBoolean();
            }
            if (Version >= 3)
            {
                int width = Serializer.GetInt32();
                int height = Serializer.GetInt32();
                MapSize = new System.Drawing.Size(width, height);
            }
            else
            {
                MapSize = new System.Drawing.Size(640, 640);
            }
            if (Version >= 4)
            {
                UseSystemSettings = Serializer.GetBoolean();
                GoogleAPIKey = Serializer.GetString();
                GoogleSecretSigningKey = Serializer.GetString();
            }
            else
            {
                UseSystemSettings = true;
            }
        }

        /// <summary>
        /// Used by GetConfig for an empty configuration: both marker settings stay null and every
        /// other field keeps its initial value.
        /// </summary>
        private GPSTrackingConfig()
        {
        }

        /// <summary>
        /// A null array yields the default settings instead of an error; any other array is decoded
        /// through MFSerializer.
        /// </summary>
        public static GPSTrackingConfig GetConfig(byte[] Parameters)
        {
            if (Parameters == null)
            {
                return new GPSTrackingConfig();
            }
            return MFSerializer.Deserialize<GPSTrackingConfig>(Parameters);
        }

        public byte[] SaveToBytes()
        {
            return MFSerializer.Serialize(this);
        }
    }
}
