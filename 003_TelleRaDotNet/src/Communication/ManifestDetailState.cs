/*
 * Records, for one login and database id, four dictionaries of lists grouped under long keys: two
 * hold long values and two hold strings, split into synced and pending sets. It also records the
 * last sync time. Serialize writes the scalar fields and then the four dictionaries in a fixed
 * order through serializeItems. The MFSerializer constructor reads them back in the same order
 * through deserializeItems. Each dictionary goes out as its entry count followed by key-and-list
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class ManifestDetailState : MFISerialize
    {
        public string UserLogin;
        public string DBId;

        public Dictionary<long, List<long>> SynceIDItems = new Dictionary<long, List<long>>();
        public Dictionary<long, List<string>> SynceGUIDItems = new Dictionary<long, List<string>>();
        public Dictionary<long, List<long>> PendingIDItems = new Dictionary<long, List<long>>();
        public Dictionary<long, List<string>> PendingGUIDItems = new Dictionary<long, List<string>>();
        public DateTime LastSync;

        public ManifestDetailState()
        {
        }

        #region MFISerialize Members

        public ManifestDetailState(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            UserLogin = Serializer.GetString();
            DBId = Serializer.GetString();
            LastSync = Serializer.GetDate();
            SynceIDItems = deserializeItems<long>(Serializer);
            SynceGUIDItems = deserializeItems<string>(Serializer);
            PendingIDItems = deserializeItems<long>(Serializer);
            PendingGUIDItems = deserializeItems<string>(Serializer);             
        }

        /// <summary>
        /// Reads a count, then that many key-list pairs. A count of zero gives an empty dictionary
        /// rather than null, and a repeated key in the stream makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<long, List<T>> deserializeItems<T>(MFSerializer Serializer)
        {
            Dictionary<long, List<T>> retval = new Dictionary<long, List<T>>();
            int count = Serializer.GetInt32();
            for (int i = 0; i < count; i++)
            {
                long key = Serializer.GetInt64();
                List<T> keyList = Serializer.GetListSequentially<T>();
                retval.Add(key, keyList);
            }

            return retval;
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushString(UserLogin);
            Serializer.PushString(DBId);
            Serializer.PushDate(LastSync);
            serializeItems<long>(Serializer, SynceIDItems);
            serializeItems<string>(Serializer, SynceGUIDItems);
            serializeItems<long>(Serializer, PendingIDItems);
            serializeItems<string>(Serializer, PendingGUIDItems);

        }

        /// <summary>
        /// Mirror of deserializeItems: each key is pushed before its list so the reader can pair
        /// them.
        /// </summary>
        private void serializeItems<T>(MFSerializer Serializer, Dictionary<long, List<T>> itemList)
        {
            Serializer.PushInt32(itemList.Count);

            foreach (long key in itemList.Keys)
            {
                List<T> keyList = itemList[key];
                Serializer.PushInt64(key);
                Serializer.PushListSequentially<T>(keyList);

            }
        }
        #endregion
    }
}
