/*
 * Licensing enumerations: product editions backed by int with values spaced ten apart, and
 * byte-backed reasons for a subscription validation. Each member carries a Description attribute
 * with its display text.
 */
using System.ComponentModel;

namespace TelleRa.Licensing {
    public enum ProductType
    {
    [Description("TelleRa Professional")]
        Professional = 0,

    [Description("TelleRa Standard Suite")]
        Standard = 10,
    
    [Description("TelleRa Business Suite")]
        Business = 20,

    [Description("TelleRa Enterprise Suite")]
        Enterprise = 30
    }



    public enum SubscriptionValidationReason : byte
    {
        [Description("Desktop Startup")]
        DesktopStartup = 0,

        [Description("Desktop GetInfo")]
        DesktopGetInfo = 1,

        [Description("License Activation")]
        LicenseActivation = 2,

        [Description("Server Startup")]
        ServerStartup = 10,

        [Description("Database Monitor Validation Check")]
        DBMonitorCheck = 11,

        [Description("Thin Client Server Startup")]
        ThinClientServerStartup = 20, 

        /// <summary>
        /// 255 is the largest byte value, so Unknown sits at the top of the range, clear of the
        /// grouped codes 0–2, 10–11 and 20.
        /// </summary>
        [Description("Unknown")]
        Unknown = 255
    }
}
