using System;
using System.IO;
using System.Text;

namespace TelleRa.DotNet
{
     public class MFCSVUtility : IDisposable
     {
          unsafe TelleRa.MFCSVUtility* csv;
          StreamWriter writer;
          char separator;

          /// <summary>
          /// Opens FileName for writing, replacing it when Overwrite is set and appending to it
          /// otherwise. CSV writes comma-separated lines, else tab-separated ones.
          /// </summary>
          public MFCSVUtility(string FileName, bool Overwrite, bool CSV)
          {
               writer = new StreamWriter(FileName, !Overwrite, Encoding.UTF8);
               separator = CSV ? ',' : '\t';
          }

          /// <summary>
          /// Writes the values as one line. A value holding the separator, a quote or a line break
          /// is put in quotes, its quotes doubled.
          /// </summary>
          public void WriteValuesAsLine(string[] Values, bool AddNewLine)
          {
               for (int i = 0; i < Values.Length; i++)
               {
                    if (i > 0)
                         writer.Write(separator);
                    string value = Values[i] ?? "";
                    if (value.IndexOfAny(new char[] { separator, '"', '\r', '\n' }) >= 0)
                         value = "\"" + value.Replace("\"", "\"\"") + "\"";
                    writer.Write(value);
               }
               if (AddNewLine)
                    writer.Write("\r\n");
          }

          ~MFCSVUtility()
          {
               Dispose(false);
          }

          /// <summary>
          /// Closes the file and frees the native CSV object. A repeated call does nothing, since
          /// writer and csv are null afterwards.
          /// </summary>
          public unsafe void Close()
          {
               if (writer != null)
               {
                    writer.Close();
                    writer = null;
               }
               if (csv != null)
               {
                    // Reset, Destroy and Dispose run in this order on the same pointer.
                    NativeHelper.MF_CSV_Reset(csv);
                    NativeHelper.Destroy_MFCSVUtility(csv);
                    NativeHelper.Dispose_MFCSVUtility(csv);
               }
               csv = null;
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               // Disposal is the same as Close.
               Close();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
