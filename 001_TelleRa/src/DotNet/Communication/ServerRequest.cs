using System;
using System.Windows.Forms;

namespace TelleRa.DotNet.Communication
{
    public class ServerRequest
    {
        public ServerRequest()
        {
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
