using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Serialization
{
	using TelleRa.Serialization;
}
