using System;
using System.Windows.Forms;
using TelleRa.DotNet; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.AppRuntime; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.DeviceManager; // for the I/O device interface

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// Photo input driver. When no camera is found and a device manager was supplied, the read is
    /// handed on to the file attachment driver instead.
    /// </summary>
    public class WinDeviceInputCameraCapture : MFIDevice, IDisposable
    {
        #region Private Variables

        private Form parentForm;
        private MFDeviceManager deviceManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize the camera capture device
        /// </summary>
        /// <param name="ParentForm"></param>
        public WinDeviceInputCameraCapture(Form ParentForm, MFDeviceManager DeviceManager)
            : base()
        {
            this.parentForm = ParentForm;
            this.deviceManager = DeviceManager;
        }

        #endregion

        #region Implementation of MFIDevice Interface

        /// <summary>
        /// Get the input device type - this is a photo capture device
        /// </summary>
        public TelleRa.DeviceManager.IODeviceType DeviceType
        {
            get { return TelleRa.DeviceManager.IODeviceType.InputCamera; }
        }

        /// <summary>
        /// This device will always be avaiable
        /// </summary>
        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// Matches InternalInputGetData so it can run through Control.Invoke. The third ref flag
        /// reports back that no camera exists.
        /// </summary>
        private delegate bool CameraInputGetDataInvoke(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType, ref bool NoCameraInstalled);

        /// <summary>
        /// Get input data from the camera
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ExpectedDataType"></param>
        /// <returns></returns>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            bool bNoCameraInstalled = false;
            // Control.Invoke passes ref arguments through this array, so the updated Value and
            // flag must be read back from Args after the call, not from the locals.
            object[] Args = new object[] { Value, ExpectedDataType, bNoCameraInstalled };
            // Always marshals to the form's thread, whether or not the caller is already on it,
            // because the capture form is shown modally over parentForm.
            bool retVal = (bool)parentForm.Invoke(new CameraInputGetDataInvoke(this.InternalInputGetData), Args);
            bNoCameraInstalled = (bool)Args[2];
            if( retVal == true )
            {
                Value = (ResultValue)Args[0];
                return retVal;
            }
            else
            {
                // Only the no-camera case falls back to file attachment. A cancelled dialog or a
                // caught error returns false without any fallback.
                if( bNoCameraInstalled)
                {
                    return deviceManager.RequestInputRead(ref Value, ExpectedDataType, TelleRa.DeviceManager.IODeviceType.InputFileAttachment);
                }
                else
                {
                    return retVal;
                }
            }
        }

        private bool InternalInputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType, ref bool NoCameraAvailable)
        {
            // show the camera capture form
            frmCameraCapture myForm = null;
            try
            {
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                myForm = new frmCameraCapture();
                if (!myForm.CameraAvailable)
                {
                    // With no device manager there is nothing to fall back to, so the user is told
                    // here and the flag stays false.
                    if ( deviceManager == null)
                    {
                        Err.ShowError(parentForm, "You don't have any camera devices available on this machine.");
                        return false;
                    }
                    else
                    {
                        NoCameraAvailable = true;
                        return false;
                    }
                }
                Cursor.Current = System.Windows.Forms.Cursors.Default;

                DialogResult retVal = myForm.ShowDialog(parentForm);
                if( retVal == DialogResult.OK)
                {
                    // setup an output value for the returned image
                    ResultBlobValue image = new ResultBlobValue(myForm.CapturedImage, "Photo");
                    Value = new ResultValue(image, ExpectedDataType);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                // Any failure while creating or showing the form is reported here and turned into
                // false, so no exception reaches the caller.
                MessageBox.Show("Failed to capture photo: " + ex.Message );
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early no-camera returns.
                if( myForm != null)
                {
                    myForm.Dispose();
                    myForm = null;
                }
            }
        }

        /// <summary>
        /// Get the name of this device
        /// </summary>
        public string Name
        {
            get { return "Windows DirectShow Camera Driver"; }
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
            get { return "MF_WINDEVICE_INPUT_CAMERACAPTURE"; }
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

        #region IDisposable Pattern

        /// <summary>
        /// Destroy the class
        /// </summary>
        public void Dispose()
        {
            // clean-up our used assets
            parentForm = null;
            // After Dispose, InputGetData fails because parentForm is null.
            deviceManager = null;
        }

        #endregion
    }
}
