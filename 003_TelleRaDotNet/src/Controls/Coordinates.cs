/*
 * Holds a latitude/longitude pair clamped just inside the poles and the antimeridian, moves it by
 * screen pixels or projects it onto a map image through MapConvert, and writes or reads itself as
 * a version byte followed by two doubles.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Controls
{
    public class Coordinates : MFISerialize
    {
        public double Latitude;
        public double Longitude;

        public Coordinates(double Latitude, double Longitude)
        {
            // Clamping to ±89.999999 keeps LatToY's logarithm finite, so an input of 95 becomes
            // 89.999999.
            this.Latitude = Math.Min(89.999999, Math.Max(-89.999999, Latitude));
            this.Longitude = Math.Min(179.999999, Math.Max(-179.999999, Longitude));
        }

        public Coordinates AdjustByPixels(System.Drawing.Point Delta, int Zoom)
        {
            // Y pixels adjust latitude and X pixels adjust longitude; a positive Delta.Y moves
            // south because map Y grows downward.
            return new Coordinates(MapConvert.AdjustLatByPixels(Latitude, Delta.Y, Zoom), MapConvert.AdjustLongByPixels(Longitude, Delta.X, Zoom));
        }

        public System.Drawing.Point ToPoint(int Zoom, Coordinates CenterCoordinates, System.Drawing.Size MapSize)
        {
            return MapConvert.LatLngToPoint(Latitude, Longitude, Zoom, CenterCoordinates.Latitude, CenterCoordinates.Longitude, MapSize.Width, MapSize.Height);
        }

        public override bool Equals(object obj)
        {
            // Values are compared exactly, with no tolerance, so positions that differ only by
            // rounding are not equal.
            return (obj is Coordinates && ((Coordinates)obj).Latitude == Latitude && ((Coordinates)obj).Longitude == Longitude);
        }

        public override int GetHashCode()
        {
            return unchecked(Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode());
        }

        public override string ToString()
        {
            return Latitude.ToString("0.000000") + "," + Longitude.ToString("0.000000");
        }

        #region MFISerialize Members

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(0); // serialization version number
            Serializer.PushDouble(Latitude);
            Serializer.PushDouble(Longitude);
        }

        public Coordinates(MFSerializer Serializer)
        {
            // Fields are read in the order Serialize writes them (version byte, latitude,
            // longitude), and each is clamped as in the other constructor.
            byte version = Serializer.GetByte();
            Latitude = Math.Min(89.999999, Math.Max(-89.999999, Serializer.GetDouble()));
            Longitude = Longitude = Math.Min(179.999999, Math.Max(-179.999999, Serializer.GetDouble()));
        }
        #endregion
    }
}
