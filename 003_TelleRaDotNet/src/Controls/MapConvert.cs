/*
 * Converts between latitude/longitude and a fixed integer pixel grid using the spherical Mercator
 * formulas, where longitude 0 and the equator map to offset and Y grows southward. Grid distances
 * become screen pixels at a zoom level through a shift of 21 - Zoom.
 */
using System;

namespace TelleRa.DotNet.Controls
{
    public class MapConvert
    {
        static int offset = 268435456;
        static double radius = offset / Math.PI;

        public static int LongToX(double Longitude)
        {
            // Linear in longitude: 0 gives offset and 180 gives twice offset.
            return Convert.ToInt32(Math.Round(offset + radius * Longitude * Math.PI / 180));
        }

        public static int LatToY(double Latitude)
        {
            // The logarithm diverges as latitude nears ±90, which the clamping in Coordinates
            // keeps away from.
            return Convert.ToInt32(Math.Round(offset - radius *
                Math.Log((1 + Math.Sin(Latitude * Math.PI / 180)) /
                (1 - Math.Sin(Latitude * Math.PI / 180))) / 2));
        }

        public static double XToLong(int X)
        {
            return (X - offset) / radius * 180 / Math.PI;
        }

        public static double YToLat(int Y)
        {
            return (Math.PI / 2 - 2 * Math.Atan(Math.Exp((Y - offset) / radius))) * 180 / Math.PI;
        }

        /// <summary>
        /// One screen pixel at Zoom spans 2^(21-Zoom) grid units, so 100 pixels at Zoom 11 add
        /// 102400. If LongToX's value does not fit an int, Convert.ToInt32 throws and the input is
        /// returned unchanged.
        /// </summary>
        public static double AdjustLongByPixels(double Longitude, int Delta, int Zoom)
        {
            try
            {
                return XToLong(LongToX(Longitude) + (Delta << (21 - Zoom)));
            }
            catch
            {
                return Longitude;
            }
        }

        public static double AdjustLatByPixels(double Latitude, int Delta, int Zoom)
        {
            try
            {
                return YToLat(LatToY(Latitude) + (Delta << (21 - Zoom)));
            }
            catch
            {
                return Latitude;
            }
        }

        public static System.Drawing.Point LatLngToPoint(double Lat, double Long, int Zoom, double CenterLat, double CenterLong, int ImageWidth, int ImageHeight)
        {
            int x0 = LongToX(CenterLong);
            int y0 = LatToY(CenterLat);

            // convert the half width/height to int to minimize drift
            int halfImageWidth = Convert.ToInt32(Math.Round(ImageWidth / 2.0));
            // Math.Round rounds halves to even, so a width of 801 gives a half of 400.
            int halfImageHeight = Convert.ToInt32(Math.Round(ImageHeight / 2.0));

            int xFromCenter = LongToX(Long) - x0;
            // The arithmetic right shift turns grid units into screen pixels and rounds toward
            // negative infinity.
            int deltaX = xFromCenter >> (21 - Zoom);
            int x = halfImageWidth + deltaX;

            int yFromCenter = LatToY(Lat) - y0;
            int deltaY = yFromCenter >> (21 - Zoom);
            int y = halfImageHeight + deltaY;

            return new System.Drawing.Point(x, y);
        }

        public static System.Drawing.Size GetPixelZoomDelta(System.Drawing.Size MapSize, double CenterLat, double CenterLong, int CurrentZoom, int ZoomDelta)
        {
            // Finds where the bottom-right corner's coordinates land after zooming by ZoomDelta.
            // With a width of 800 and ZoomDelta 1, the corner moves from 400 to 800 pixels right
            // of centre, so the width delta is 400.
            Coordinates cornerCoordinates = PointToLatLng(MapSize.Width, MapSize.Height, CurrentZoom, CenterLat, CenterLong, MapSize.Width, MapSize.Height);
            System.Drawing.Point left = LatLngToPoint(cornerCoordinates.Latitude, cornerCoordinates.Longitude, CurrentZoom + ZoomDelta, CenterLat, CenterLong, MapSize.Width, MapSize.Height);

            return new System.Drawing.Size(left.X - MapSize.Width, left.Y - MapSize.Height);
        }

        public static Coordinates PointToLatLng(int X, int Y, int Zoom, double CenterLat, double CenterLong, int ImageWidth, int ImageHeight)
        {
            double lng = AdjustLongByPixels(CenterLong, X - ImageWidth / 2, Zoom);
            double lat = AdjustLatByPixels(CenterLat, Y - ImageHeight / 2, Zoom);

            return new Coordinates(lat, lng);
        }
    }
}
