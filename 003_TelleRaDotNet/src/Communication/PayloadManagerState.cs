/*
 * Captures a state string, the last run time and a Schedule. It writes them through MFSerializer
 * as a version byte, the string, the date, and then the Schedule as a nested object. The
 * MFSerializer constructor reads them back in the same order, so the Push calls and Get calls must
 * stay in step.
 */
using System;
using System.Text;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// The purpose of this class is for serializing the current state of the PayloadManager object
    /// about DED payload information.
    /// </summary>
    public class PayloadManagerState : MFISerialize
    {
        public string CurrentState;
        public DateTime LastRunTime;
        public Schedule RunSchedule;

        public PayloadManagerState(string CurrentState, System.DateTime LastRunTime, Schedule RunSchedule)
        {
            this.CurrentState = CurrentState;
            this.LastRunTime = LastRunTime;
            this.RunSchedule = RunSchedule;
        }

        #region MFISerialize Members

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushString(CurrentState);
            Serializer.PushDate(LastRunTime);
            // Schedule goes through PushObject, so its own serialized format is embedded at this
            // point in the stream.
            Serializer.PushObject<Schedule>(RunSchedule);
        }

        public PayloadManagerState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            CurrentState = Serializer.GetString();
            LastRunTime = Serializer.GetDate();
            RunSchedule = Serializer.GetObject<Schedule>();
        }

        #endregion
    }
}
