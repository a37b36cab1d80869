/*
 * Tracks, per client address, which request types have been seen. For each type it keeps when the
 * latest contact started and ended and how many times it occurred, and it keeps the last login
 * reported for the address. ContactStarted creates or bumps entries, while SetUserLogin and
 * ContactEnded only touch addresses ContactStarted has already recorded, so the start call has to
 * come first. The three mutators lock the ContactInfo dictionary itself and discard any exception.
 * Serialize and the MFSerializer constructor share one nested layout: a version byte, the address
 * count, then per address its login and a list of per-type start, end and count records.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;
using  TelleRa.DotNet.Communication;
using TelleRa.Communication;
using TelleRa.DotNet;

namespace TelleRa.DotNet.Communication
{
    public class ClientContactCollection : MFISerialize
    {
        /// <summary>
        /// Keyed by the address string passed to ContactStarted. This dictionary instance is also
        /// the lock object for the mutating methods.
        /// </summary>
        public Dictionary<string, ClientContactItem> ContactInfo = new Dictionary<string, ClientContactItem>();

        public ClientContactCollection()
        {
        }

        /// <summary>
        /// The first contact for an address creates an item with one type record. A type not yet
        /// seen gets a fresh record with count 1. A repeat of a known type resets its start time
        /// and raises its count. Example: three calls for the same address and type give
        /// ContactCount 3 and the start time of the third call, with the end time left unchanged.
        /// </summary>
        public void ContactStarted(string IPAddress, RequestType RequestType)
        {
            try
            {
                lock (ContactInfo)
                {
                    if (!ContactInfo.ContainsKey(IPAddress))
                    {
                        ClientContactItem item = new ClientContactItem();
                        item.RequestTypeInfo.Add(RequestType, new ClientContactTypeInfo());
                        ContactInfo[IPAddress] = item;
                    }
                    else
                    {
                        ClientContactItem item = ContactInfo[IPAddress];
                        if (!item.RequestTypeInfo.ContainsKey(RequestType))
                            item.RequestTypeInfo[RequestType] = new ClientContactTypeInfo();
                        else
                            item.RequestTypeInfo[RequestType].IncrementCount();
                    }
                }
            }
            catch { }


        }

        public void SetUserLogin(string IPAddress, string userLogin)
        {
            try
            {
                lock (ContactInfo)
                {
                    // No entry is created here, so a login for an address that never started a
                    // contact is dropped.
                    if (ContactInfo.ContainsKey(IPAddress))
                    {
                        ContactInfo[IPAddress].UserLogin = userLogin;
                    }
                }
            }
            catch { }

        }

        public void ContactEnded(string IPAddress, string UserLogin, RequestType RequestType)
        {
            try
            {
                lock (ContactInfo)
                {
                    if (ContactInfo.ContainsKey(IPAddress))
                    {
                        // A null login keeps any login stored earlier, so an ending call without a
                        // login does not erase it.
                        if (UserLogin != null)
                            ContactInfo[IPAddress].UserLogin = UserLogin;

                        // Only the end time of the type record is set; the count is unchanged. If
                        // this type was never started for the address, the indexer throws and the
                        // catch below discards it, so nothing is recorded.
                        ContactInfo[IPAddress].RequestTypeInfo[RequestType].SetEndTime();
                    }
                }
            }
            catch { }

        }

        #region MFISerialize Members

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version

            Serializer.PushInt32(ContactInfo.Count);
            foreach (string IP in ContactInfo.Keys)
            {
                Serializer.PushString(IP);
                ClientContactItem item = ContactInfo[IP];

                // A null login is written as an empty string, so after a round trip the
                // constructor below reads an empty string, not null.
                if (item.UserLogin != null)
                    Serializer.PushString(item.UserLogin);
                else
                    Serializer.PushString("");
                
                Serializer.PushInt32(item.RequestTypeInfo.Count);
                foreach (RequestType rt in item.RequestTypeInfo.Keys)
                {
                    // The request type goes out as a full Int32 and is narrowed through Int16
                    // before the enum cast when read.
                    Serializer.PushInt32((int)rt);
                    ClientContactTypeInfo info = item.RequestTypeInfo[rt];

                    Serializer.PushDate(info.ContactStartTime);
                    Serializer.PushDate(info.ContactEndTime);
                    Serializer.PushInt32(info.ContactCount);
                }
            }
        }

        public ClientContactCollection(MFSerializer Serializer)
        {
            // The version byte is read to keep the stream aligned; its value does not change what
            // is read next.
            byte version = Serializer.GetByte();

            int count = Serializer.GetInt32();
            for (int i = 0; i < count; i++)
            {
                string IP = Serializer.GetString();
                ClientContactItem item = new ClientContactItem();
                item.UserLogin = Serializer.GetString();
                int subCount = Serializer.GetInt32();
                for (int j = 0; j < subCount; j++)
                {
                    RequestType rt = (RequestType)(Int16)Serializer.GetInt32();
                    // C# evaluates arguments left to right, so the two dates and the count are
                    // read in the start, end, count order Serialize wrote them.
                    ClientContactTypeInfo info = new ClientContactTypeInfo(Serializer.GetDate(), Serializer.GetDate(), Serializer.GetInt32());
                    item.RequestTypeInfo.Add(rt, info);
                }

                ContactInfo.Add(IP, item);
            }
        }

        #endregion
    }

    public class ClientContactItem
    {
        public string UserLogin;
        public Dictionary<RequestType, ClientContactTypeInfo> RequestTypeInfo = new Dictionary<RequestType, ClientContactTypeInfo>();

        public ClientContactItem()
        {
        }
    }

    public class ClientContactTypeInfo
    {
        public DateTime ContactStartTime;
        public DateTime ContactEndTime = Utility.NullDate;
        public int ContactCount; 

        /// <summary>
        /// A new record starts at the current UTC time with count 1. Its end time stays at
        /// Utility.NullDate until SetEndTime runs.
        /// </summary>
        public ClientContactTypeInfo()
        {
            ContactStartTime = DateTime.Now.ToUniversalTime();
            ContactCount = 1;
        }

        public ClientContactTypeInfo(DateTime LastContactStartTime, DateTime LastContactEndTime, int ContactCount)
        {
            ContactStartTime = LastContactStartTime;
            ContactEndTime = LastContactEndTime;
            this.ContactCount = ContactCount;
        }

        public void SetEndTime()
        {
            ContactEndTime = DateTime.Now.ToUniversalTime();
        }

        public void IncrementCount()
        {
            ContactStartTime = DateTime.Now.ToUniversalTime();
            ContactCount++;
        }
    }
}
