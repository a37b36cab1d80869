/*
 * Declares a public class that has no fields, properties or methods.
 */
namespace TelleRa.DotNet.Communication {
    public class ClientDBQueryRequest {
    }
}
