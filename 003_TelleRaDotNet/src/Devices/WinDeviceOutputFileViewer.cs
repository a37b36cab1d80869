/*
 * Displays a value holding a blob to the user as an output device. Pictures open in a modal
 * dialog, and any other blob is written to a file in the temp folder and opened with its
 * associated program. A null value, or a ResultValue whose IsNull is set, shows an error message,
 * and any other value throws. Calls from a non-UI thread are first moved onto the parent form's
 * thread, so dialogs are shown over that form.
 */
using System;
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using System.Data;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls.Dialogs;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DeviceManager;

namespace TelleRa.DotNet.Devices
{
public class WinDeviceOutputFileViewer : MFIDevice
{
    private Form parentForm;
    

    public WinDeviceOutputFileViewer(Form ParentForm)
    {
        parentForm = ParentForm;
    }

    public new IODeviceType DeviceType
    {
        get { return IODeviceType.OutputFileViewer; }
    }


    public bool InputGetData(ref ResultValue Value, ResultType ExpectedDataType)
    {
        throw new NotImplementedException();
    }


    public new string Name
    {
        get
        {
            return "File Viewer Driver";
        }
    }


    public new bool IsAvailableAndReady
    {
        get { return true; }
    }


    public new object OutputSendData(object OutputParameters)
    {

        // Invoke re-enters this method on the parent form's thread, blocks until it finishes and
        // returns its result, which is null.
        if (parentForm.InvokeRequired)
            return parentForm.Invoke(new OutputSendDataInvoke(this.OutputSendData), new object[] { OutputParameters });


        if ((OutputParameters is ResultValue) && ((ResultValue)OutputParameters).ValueType == ResultValueType.Blob)
        {
            ResultBlobValue Blob = (ResultBlobValue)((ResultValue)OutputParameters).GetValueAsObject();
            if (Blob.IsPictureType)
            {
                // This is a picture - display it as an image                
                using (frmDisplayPicture displayForm = new frmDisplayPicture(Blob.GetAsBitmap()))
                    displayForm.ShowDialog(parentForm);
            }
            else
            {
                try
                {                        
                    // The temp name depends only on the blob's file name, so viewing the same
                    // attachment again overwrites the earlier copy, since FileMode.Create
                    // truncates an existing file. For example, a FullFileName ending in report.pdf
                    // becomes TMP_report.pdf in the temp folder.
                    string FileName = "TMP_" + System.IO.Path.GetFileName(Blob.FullFileName);
                    string FullFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), FileName);                        

                    // For other files, try and view the file using whatever associated program is detected - do not delete the file
                    // afterwards either!

                    FileStream fs = null;
                    try
                    {
                        fs = new FileStream(FullFileName, FileMode.Create, FileAccess.Write);
                        byte[] Data = Blob.GetData();
                        fs.Write(Data, 0, Data.Length);
                    }
                    finally
                    {
                        // The stream is closed before OpenDocument runs, so this process no longer
                        // holds the file open.
                        if (fs != null) fs.Close();
                    }

                    Utility.OpenDocument(FullFileName, null);
                }
                catch (Exception e)
                {
                    // Failures while writing or opening the file are shown to the user instead of
                    // thrown, unlike the unsupported-value case below.
                    Err.ShowError(parentForm, "This file attachment could not be viewed because of an error:  " + e.Message);
                }
            }
        }
        else if ((OutputParameters == null) || ((OutputParameters is ResultValue) && (((ResultValue)OutputParameters).IsNull)))
            Err.ShowError(parentForm, "The value is empty.  There is nothing to display.");
        else
            throw new Exception("This value cannot be viewed with this driver.  It is not a valid file or image.");

        return null;
    }

    public new string UniqueID
    {
        get { return "MF_WINDEVICE_OUTPUT_FILEVIEWER"; }
    }

    public new string VersionAndAuthor
    {
        get { return "Version 1, TelleRa"; }
    }


}

}
