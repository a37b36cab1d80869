using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// Invoked to read a value from an input device.
    /// </summary>
    public delegate bool InputGetDataInvoke(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType);

    /// <summary>
    /// Invoked to send data to an output device.
    /// </summary>
    public delegate object OutputSendDataInvoke(object OutputParameters);
}
