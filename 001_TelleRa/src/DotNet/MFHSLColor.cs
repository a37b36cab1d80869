/*
 * Converts a System.Drawing.Color to hue, saturation and luminosity, and back to RGB with ToRGB.
 * The constructor takes the three values from Color's own GetHue, GetSaturation and GetBrightness,
 * and keeps alpha apart. Saturation and luminosity can be changed in between to shade the colour
 * before converting back.
 */
using System;
using System.Drawing;

namespace TelleRa.DotNet
{
     public class MFHSLColor : IDisposable
     {
          /// <summary>
          /// Native colour released by DisposeMFNativeObjects.
          /// </summary>
          unsafe TelleRa.MFHSLColor* hslColor;
          double hue;
          double saturation;
          double luminosity;
          /// <summary>
          /// Kept unchanged and written back by ToRGB.
          /// </summary>
          int alpha;

          /// <summary>
          /// Hue in degrees, saturation and luminosity from 0 to 1, as System.Drawing.Color gives
          /// them.
          /// </summary>
          public MFHSLColor(Color Color)
          {
               hue = Color.GetHue();
               saturation = Color.GetSaturation();
               luminosity = Color.GetBrightness();
               alpha = Color.A;
          }

          public double Luminosity
          {
               get { return luminosity; }
               // Stored as given; ToRGB expects 0 to 1, since a value outside can give a channel
               // outside 0..255, which Color.FromArgb rejects.
               set { luminosity = value; }
          }

          public double Saturation
          {
               get { return saturation; }
               set { saturation = value; }
          }

          public static double GetLuminosity(Color Color)
          {
               // GetBrightness is the HSL lightness, the mean of the largest and smallest of R, G
               // and B scaled to 0..1.
               return Color.GetBrightness();
          }

          /// <summary>
          /// Converts back to an RGB colour with the original alpha.
          /// </summary>
          public Color ToRGB()
          {
               // Example: luminosity 0.5, saturation 1 takes the second branch, q = 0.5 + 1 - 0.5
               // = 1.
               double q = luminosity < 0.5 ? luminosity * (1 + saturation) : luminosity + saturation - luminosity * saturation;
               // Continuing the example, p = 2 * 0.5 - 1 = 0.
               double p = 2 * luminosity - q;
               double h = hue / 360.0;
               // Red, green and blue sample the hue a third of a turn apart; for hue 0 with the q
               // and p above, this gives (255, 0, 0).
               return Color.FromArgb(alpha, ToByte(p, q, h + 1.0 / 3), ToByte(p, q, h), ToByte(p, q, h - 1.0 / 3));
          }

          static int ToByte(double p, double q, double t)
          {
               // Wraps t into 0..1, so green's h - 1/3 = -1/3 becomes 2/3.
               if (t < 0) t += 1;
               if (t > 1) t -= 1;
               // Piecewise ramp: rises from p to q below 1/6, holds q up to 1/2, falls back to p
               // by 2/3, then stays p; t = 2/3 gives p, t = 1/3 gives q.
               double value = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
               // Scales 0..1 to 0..255, rounding to the nearest integer.
               return (int)Math.Round(value * 255);
          }

          ~MFHSLColor()
          {
               Dispose(false);
          }

          unsafe void DisposeMFNativeObjects()
          {
               if (hslColor != null)
               {
                    NativeHelper.MF_HSLColor_Delete(hslColor);
                    hslColor = null;
               }
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
