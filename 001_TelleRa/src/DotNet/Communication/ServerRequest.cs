using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TelleRa.Communication;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Sends one request to a TelleRa server as an HTTP POST to its client.req address. The body is
    /// the request type and one parameter; the reply is a success flag followed by one value, or by
    /// the server's error message. Both are written by MFSerializer in protected mode.
    /// </summary>
    public class ServerRequest
    {
        public ServerRequest()
        {
        }

        /// <summary>
        /// Sets the process-wide HTTP options used by server requests.
        /// </summary>
        public static void InitializeDotNetNetworking()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 64;
        }

        /// <summary>
        /// Posts the request to the URL and returns the value the server replied with. A server
        /// that cannot be reached or that answers with an error throws MFServerException.
        /// </summary>
        public static object SendServerRequest(RequestType RequestType, string URL, object Parameter, int TimeoutSeconds = 30)
        {
            MFSerializer request = new MFSerializer(true);
            request.PushInt32((int)RequestType);
            PushValue(request, Parameter);
            byte[] body = request.Close();

            byte[] reply;
            try
            {
                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(URL);
                web.Method = "POST";
                web.ContentType = "application/octet-stream";
                web.Timeout = TimeoutSeconds * 1000;
                web.ReadWriteTimeout = TimeoutSeconds * 1000;
                web.ContentLength = body.Length;
                using (Stream stream = web.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = web.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    reply = buffer.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new MFServerException("The server at \"" + URL + "\" could not be contacted: " + ex.Message);
            }

            if (reply.Length == 0)
            {
                throw new MFServerException("The server at \"" + URL + "\" did not reply to the request.");
            }

            MFSerializer deserializer = new MFSerializer(reply, true);
            try
            {
                if (!deserializer.GetBoolean())
                {
                    throw new MFServerException(deserializer.GetString());
                }
                return GetValue(deserializer);
            }
            finally
            {
                deserializer.Close();
            }
        }

        /// <summary>
        /// Server side: reads the request type and parameter from a posted body.
        /// </summary>
        public static RequestType ReadRequest(byte[] Body, out object Parameter)
        {
            MFSerializer deserializer = new MFSerializer(Body, true);
            try
            {
                RequestType type = (RequestType)deserializer.GetInt32();
                Parameter = GetValue(deserializer);
                return type;
            }
            finally
            {
                deserializer.Close();
            }
        }

        /// <summary>
        /// Server side: the reply body for a request that succeeded.
        /// </summary>
        public static byte[] CreateReply(object Result)
        {
            MFSerializer serializer = new MFSerializer(true);
            serializer.PushBoolean(true);
            PushValue(serializer, Result);
            return serializer.Close();
        }

        /// <summary>
        /// Server side: the reply body for a request that failed.
        /// </summary>
        public static byte[] CreateErrorReply(string Message)
        {
            MFSerializer serializer = new MFSerializer(true);
            serializer.PushBoolean(false);
            serializer.PushString(Message == null ? "" : Message);
            return serializer.Close();
        }

        /// <summary>
        /// A type byte, then the value: 0 null, 1 bytes, 2 string, 3 Int32, 4 Int64, 5 Boolean,
        /// 6 date, 7 double.
        /// </summary>
        private static void PushValue(MFSerializer Serializer, object Value)
        {
            if (Value == null)
            {
                Serializer.PushByte(0);
            }
            else if (Value is byte[])
            {
                Serializer.PushByte(1);
                Serializer.PushBytes((byte[])Value);
            }
            else if (Value is string)
            {
                Serializer.PushByte(2);
                Serializer.PushString((string)Value);
            }
            else if (Value is int)
            {
                Serializer.PushByte(3);
                Serializer.PushInt32((int)Value);
            }
            else if (Value is long)
            {
                Serializer.PushByte(4);
                Serializer.PushInt64((long)Value);
            }
            else if (Value is bool)
            {
                Serializer.PushByte(5);
                Serializer.PushBoolean((bool)Value);
            }
            else if (Value is DateTime)
            {
                Serializer.PushByte(6);
                Serializer.PushDate((DateTime)Value);
            }
            else if (Value is double)
            {
                Serializer.PushByte(7);
                Serializer.PushDouble((double)Value);
            }
            else
            {
                throw new MFServerException("A value of type " + Value.GetType().Name + " cannot be sent in a server request.");
            }
        }

        private static object GetValue(MFSerializer Serializer)
        {
            switch (Serializer.GetByte())
            {
                case 0: return null;
                case 1: return Serializer.GetBytes();
                case 2: return Serializer.GetString();
                case 3: return Serializer.GetInt32();
                case 4: return Serializer.GetInt64();
                case 5: return Serializer.GetBoolean();
                case 6: return Serializer.GetDate();
                case 7: return Serializer.GetDouble();
                default: throw new MFServerException("The server message holds a value of an unknown type.");
            }
        }
    }

    /// <summary>
    /// Raised when server communication fails; carries only a message.
    /// </summary>
    public class MFServerException : Exception
    {
        public MFServerException(string Message)
            :
            base(Message)
        {

        }
    }
}
