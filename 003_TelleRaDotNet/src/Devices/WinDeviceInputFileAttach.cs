using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using TelleRa.DotNet; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.AppRuntime; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.DeviceManager; // for the I/O device interface

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// File input driver, also the fallback target of the camera driver. Picture types are decoded
    /// into a bitmap; every other type is read as raw bytes.
    /// </summary>
    public class WinDeviceInputFileAttach : MFIDevice
    {
        #region Private Variables

        private Form parentForm;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize the file attachment device
        /// </summary>
        /// <param name="ParentForm"></param>
        public WinDeviceInputFileAttach(Form ParentForm)
            : base()
        {
            this.parentForm = ParentForm;
        }

        #endregion

        #region Implementation of MFIDevice Interface

        /// <summary>
        /// Get the input device type - this is a file attachment device
        /// </summary>
        public TelleRa.DeviceManager.IODeviceType DeviceType
        {
            get { return TelleRa.DeviceManager.IODeviceType.InputFileAttachment; }
        }

        /// <summary>
        /// This device will always be avaiable
        /// </summary>
        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// Get input data from the assigned file
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ExpectedDataType"></param>
        /// <returns></returns>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            // Re-enters itself on the form's thread. Args[0] carries the ref Value back and is
            // only copied out when the read succeeded.
            if( this.parentForm.InvokeRequired )
            {
                object[] Args = new object[] {Value, ExpectedDataType};
                bool retVal = (bool)this.parentForm.Invoke(new InputGetDataInvoke(this.InputGetData), Args);
                if( retVal == true )
                {
                    Value = (ResultValue)Args[0];
                }
                return retVal;
            }

            // show the file select dialog form
            string DialogFilter = "All Files (*.*)|*.*";
            string Title = "Attach File";
            bool IsImage = false;

            // Only these three picture types load the file as an image. The sound type only
            // narrows the filter and is still loaded as raw bytes; every other type accepts any
            // file.
            if( ExpectedDataType == TelleRa.AppRuntime.ResultType.Drawing ||
                ExpectedDataType == TelleRa.AppRuntime.ResultType.Photo ||
                ExpectedDataType == TelleRa.AppRuntime.ResultType.DigitalSignature )
            {
                DialogFilter = "Image Files (*.png, *.jpg, *.jpeg, *.gif, *.ico, *.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.ico;*.bmp";
                Title = "Attach Image";
                IsImage = true;
            }
            else if( ExpectedDataType == TelleRa.AppRuntime.ResultType.Sound )
            {
                DialogFilter = "Sound Files (*.mp3, *.wav)|*.mp3;*.wav";
                Title = "Attach Sound File";
            }

            OpenFileDialog dlgFile = new OpenFileDialog();
            try
            {
                dlgFile.AddExtension = true;
                dlgFile.CheckFileExists = true;
                dlgFile.Filter = DialogFilter;
                dlgFile.Title = Title;

                DialogResult retVal = dlgFile.ShowDialog(this.parentForm);
                if( DialogResult.OK == retVal )
                {
                    // setup an output value for the returned file
                    FileInfo selectedFile = new FileInfo(dlgFile.FileName);
                    string fullFileName = selectedFile.FullName;
                    // Strips the extension from the name: "report.final.pdf" gives "report.final".
                    // With no extension, Extension is empty and the name stays whole.
                    string fileName = selectedFile.Name.Remove(selectedFile.Name.Length - selectedFile.Extension.Length, selectedFile.Extension.Length);
                    string fileExt = selectedFile.Extension;
                    // Extension keeps its leading dot, removed here so "pdf" is stored. The length
                    // check covers files without an extension.
                    if( fileExt.Length > 0 && fileExt[0] == '.')
                    {
                        fileExt = fileExt.Substring(1, fileExt.Length - 1);
                    }

					ResultBlobValue fileData = null;
					if (IsImage )
					{
						// load an image from the file
                        try 
					    {
                            // The cast also fails for a file that decodes to a non-bitmap image;
                            // the catch below reports both cases as an invalid image file.
                            System.Drawing.Bitmap tmpImage = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(fullFileName, false);
                            fileData = new ResultBlobValue(tmpImage, fileName);
                            // Image.FromFile keeps the file locked until the bitmap is disposed.
                            // The bitmap is disposed as soon as the blob is built, so the blob
                            // must not depend on it afterwards.
                            tmpImage.Dispose();
                            tmpImage = null;
                        }
                        catch (Exception ex)
                        {
                            // Load errors are rethrown with the file name rather than returned as
                            // false; they reach the caller, and through Invoke they reach the
                            // calling thread too.
                            throw new Exception("The file \"" + fileName + "\" is not a valid image file.  Error details: " + ex.Message);
                        }
                    }
                    else
                    {
                        // load the big block of data from file
                        try
                        {
                            FileStream selectedFileStream = new FileStream(dlgFile.FileName, FileMode.Open, FileAccess.Read);
                            // The whole file is held in one array sized from its length, and that
                            // length is cast to int for the read.
                            byte[] dataBytes = new byte[selectedFileStream.Length];

                            selectedFileStream.Read(dataBytes, 0, (int)selectedFileStream.Length);
                            selectedFileStream.Close();

                            fileData = new ResultBlobValue(fileName, dataBytes, fileExt);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error loading file \"" + fileName + "\" from system: " + ex.Message);
                        }
                    }

                    Value = new ResultValue(fileData, ExpectedDataType);
                    return true;
                }
                else
                {
                    // Cancel returns false and leaves Value unchanged.
                    return false;
                }
            }
            finally
            {
                if( dlgFile != null )
                {
                    dlgFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Get the name of this device
        /// </summary>
        public string Name
        {
            get { return "Default File Attachment Driver"; }
        }

        /// <summary>
        /// No input devices allow for writing - this will always throw a 'not implemented exception'
        /// </summary>
        /// <param name="OutputParameters"></param>
        /// <returns></returns>
        public Object OutputSendData(object OutputParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get the unique ID for this device (used when saving/loading data from the remote service)
        /// </summary>
        public string UniqueID
        {
            get { return "MF_WINDEVICE_INPUT_FILEATTACH"; }
        }

        /// <summary>
        /// Get the version and author of this device driver
        /// </summary>
        /// <returns></returns>
        public string VersionAndAuthor
        {
            get { return "Version 1, TelleRa"; }
        }

        #endregion
    }
}
