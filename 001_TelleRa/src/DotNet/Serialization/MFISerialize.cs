namespace TelleRa.DotNet.Serialization
{
	using TelleRa.Serialization;
}
