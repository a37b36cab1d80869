/*
 * Tuner enumerations for DirectShow interop: event kinds, flag-combinable tuning modes (TV|FMRadio
 * gives 3), signal states, and negative sub-channel sentinels.
 */
namespace DShowNET
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public enum AMTunerEventType
    {
        Changed = 1
    }

    [Flags, ComVisible(false)]
    public enum AMTunerModeType
    {
        AMRadio = 4,
        Default = 0,
        Dss = 8,
        FMRadio = 2,
        TV = 1
    }

    [ComVisible(false)]
    public enum AMTunerSignalStrength
    {
        NA = -1,
        NoSignal = 0,
        SignalPresent = 1
    }

    [ComVisible(false)]
    public enum AMTunerSubChannel
    {
        Default = -1,
        NoTune = -2
    }
}
