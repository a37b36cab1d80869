using System;

namespace TelleRa.DotNet.Client
{
    /// <summary>
    /// IProgressHandler interface
    /// </summary>
    public interface IProgressHandler
    {
        /// <summary>
        /// Generic progress call back
        /// </summary>
        /// <param name="Message">Message string or empty or null</param>
        /// <param name="PercentComplete">Percent complete or -1</param>
        void Progress(String Message, int PercentComplete);
    }
}
