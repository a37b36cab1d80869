using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Holds no state; only a public parameterless constructor.
    /// </summary>
    public class MFOperators
    {
        public MFOperators()
        {
        }
    }
}
