using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Has no state or behaviour; only a public parameterless constructor.
    /// </summary>
    public class LCIDS
    {
        public LCIDS()
        {
        }
    }
}
