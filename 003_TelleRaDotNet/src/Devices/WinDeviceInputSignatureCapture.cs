using System;
using System.Windows.Forms;
using TelleRa.DotNet; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.AppRuntime; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.DeviceManager; // for the I/O device interface

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// Signature input driver. Returns the signature form's bitmap as a "Signature" blob.
    /// </summary>
    public class WinDeviceInputSignatureCapture : MFIDevice
    {
        #region Private Variables

        private Form parentForm;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize the digital signature capture devices
        /// </summary>
        /// <param name="ParentForm"></param>
        public WinDeviceInputSignatureCapture(Form ParentForm)
            : base()
        {
            this.parentForm = ParentForm;
        }

        #endregion

        #region Implementation of MFIDevice Interface

        /// <summary>
        /// Get the input device type - this is a signature capture device
        /// </summary>
        public TelleRa.DeviceManager.IODeviceType DeviceType
        {
            get { return TelleRa.DeviceManager.IODeviceType.InputSignatureCapture; }
        }

        /// <summary>
        /// This device will always be avaiable
        /// </summary>
        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// Get input data from a signature capture panel
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ExpectedDataType"></param>
        /// <returns></returns>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            // Re-enters itself on the form's thread. Args[0] carries the ref Value back and is
            // copied out only on success.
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

            // show the signature capture form
            frmSignatureCapture myForm = new frmSignatureCapture();
            try
            {
                DialogResult retVal = myForm.ShowDialog(this.parentForm);
                if( retVal == DialogResult.OK)
                {
                    // setup an output value for the returned image
                    System.Drawing.Bitmap capturedData = myForm.SignatureImage;
                    ResultBlobValue image = null;
                    // An OK result without a bitmap still returns true, with a null value, so a
                    // caller can tell an empty signature from a cancel, which returns false.
                    if( capturedData == null )
                    {
                        Value = new ResultValue(null, ExpectedDataType);
                    }
                    else
                    {
                        image = new ResultBlobValue(myForm.SignatureImage, "Signature");
                        Value = new ResultValue(image, ExpectedDataType);
                    }
                    return true;
                }
                else
                {
                    // Cancel leaves Value as it was.
                    return false;
                }
            }
            finally
            {
                // The form is disposed on every exit, including an exception thrown by ShowDialog.
                if( myForm != null)
                {
                    myForm.Dispose();
                }
            }

        }

        /// <summary>
        /// Get the name of this device
        /// </summary>
        public string Name
        {
            get { return "Default Signature Capture Driver"; }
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
            get { return "MF_WINDEVICE_INPUT_SIGNATURECAPTURE"; }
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
