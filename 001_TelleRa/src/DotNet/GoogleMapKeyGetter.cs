using System;
using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Raised when map key retrieval fails; ErrorType tells callers which failure occurred.
    /// </summary>
    public class GoogleMapKeyGetterException : Exception
    {
        public GoogleKeyGetterErrorType ErrorType;
        public GoogleMapKeyGetterException(string Message, TelleRa.GoogleKeyGetterErrorType ErrorType)
            : base(Message)
        {
            // The cast is to the same enum type, so the value is stored unchanged.
            this.ErrorType = (GoogleKeyGetterErrorType)ErrorType;
        }
    }




    public class GoogleMapKeyGetter
    {
        public GoogleMapKeyGetter()
        {
        }
    }
}
