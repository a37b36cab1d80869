using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Names of Windows locale ids. Has no state.
    /// </summary>
    public class LCIDS
    {
        public LCIDS()
        {
        }

        /// <summary>
        /// The culture's display name, e.g. 1033 gives "English (United States)"; an id the system
        /// does not know is shown as its number.
        /// </summary>
        public static string GetDisplayName(uint LCID)
        {
            try
            {
                return System.Globalization.CultureInfo.GetCultureInfo((int)LCID).DisplayName;
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                return LCID.ToString();
            }
        }
    }
}
