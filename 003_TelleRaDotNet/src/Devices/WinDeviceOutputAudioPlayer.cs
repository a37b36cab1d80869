/*
 * Wraps a hidden sound-player window as an output device. The constructor builds the window on the
 * thread that owns the parent form. OutputSendData takes an optional interactive flag and a sound
 * blob from its argument array and hands both to the window. Dispose stops playback and disposes
 * the window, moving onto the window's thread when needed.
 */
using System;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DeviceManager;

namespace TelleRa.DotNet.Devices
{
public class WinDeviceOutputAudioPlayer : MFIDevice, IDisposable
{
    WinSoundPlayer frmPlayer;

    public WinDeviceOutputAudioPlayer(Form ParentForm)
    {            
        // Invoke runs CreatePlayerWindow synchronously on the parent form's thread, so the window
        // and its handle, which later receives the MCI play-complete message, belong to that UI
        // thread.
        if (ParentForm.InvokeRequired)
            ParentForm.Invoke(new GenericHandler(CreatePlayerWindow));
        else
            CreatePlayerWindow();
    }

    private void CreatePlayerWindow()
    {
        frmPlayer = new WinSoundPlayer();
    }

    public new IODeviceType DeviceType
    {
        get { return IODeviceType.OutputAudioPlayer; }
    }
      
    public bool InputGetData(ref ResultValue Value, ResultType ExpectedDataType)
    {
        throw new NotImplementedException();
    }
      
    public new string Name
    {
        get
        {
            return "Windows Audio Player";
        }
    }
      
    public new bool IsAvailableAndReady
    {
        get { return true; }
    }
  
    public object OutputSendData(object OutputParameters)
    {            
        bool Interactive = false;

        ResultBlobValue Sound = null;

        // Test if there is a MODE parameter (optional) telling us whether this should
        // be an interactive or background type of action.  We don't care if it's there, just
        // take the first one if it's there
        if ((OutputParameters != null)
        && (OutputParameters is object[])
        && (((object[])OutputParameters).Length > 0)
        && (((object[])OutputParameters)[0] is bool))
            Interactive = (bool)((object[])OutputParameters)[0];


        // Sound comes from the second slot when it holds a blob, else from the first. For example,
        // { true, blob } plays interactively, { blob } plays in the background, and a missing or
        // non-array argument leaves Sound null, so PlaySound only stops current playback and
        // returns.
        if ((OutputParameters != null) && (OutputParameters is object[]) && (((object[])OutputParameters).Length > 0))
        {
            object[] Args = ((object[])OutputParameters);

            if ((Args.Length > 1) && (Args[1] is ResultBlobValue))
                Sound = (ResultBlobValue)Args[1];
            else if (Args[0] is ResultBlobValue)
                Sound = (ResultBlobValue)Args[0];
        }
        
        // Hand the sound to the player window                       
        frmPlayer.PlaySound(Sound, Interactive);
        return null;
    }
    
    public new string UniqueID
    {
        get { return "MF_WINDEVICE_OUTPUT_AUDIOPLAYER"; }
    }
      
    public new string VersionAndAuthor
    {
        get { return "Version 1, TelleRa"; }
    }

    #region IDisposable Members

    public void Dispose()
    {
        if (frmPlayer != null)
        {
            // Off the window's thread, Dispose queues itself there and returns at once, so
            // frmPlayer is cleared only after that queued call runs.
            if (frmPlayer.InvokeRequired)
            {
                frmPlayer.BeginInvoke(new GenericHandler(Dispose));
            }
            else
            {
                // Stop halts MCI playback and deletes the temp sound file before the form is
                // disposed.
                frmPlayer.Stop();
                frmPlayer.Dispose();
                frmPlayer = null;

            }
        }
    }
    #endregion
}

}
