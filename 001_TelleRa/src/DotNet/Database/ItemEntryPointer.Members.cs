/*
 * Records an item of a data object by object name, numeric ID and display name, without its column
 * values. Serialize writes these three fields after a version byte, in the same order the
 * serializer constructor reads them.
 */
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// Names an item of a data object without holding its values.
	/// </summary>
	public partial class ItemEntryPointer
	{
		private string objectName;
		private long instanceID;
		private string name;

		public ItemEntryPointer(string ObjectName, long InstanceID, string Name)
		{
			objectName = ObjectName;
			instanceID = InstanceID;
			name = Name;
		}

		public ItemEntryPointer(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			objectName = Serializer.GetString();
			instanceID = Serializer.GetInt64();
			name = Serializer.GetString();
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	// version
			Serializer.PushString(objectName);
			Serializer.PushInt64(instanceID);
			Serializer.PushString(name);
		}

		public string ObjectName
		{
			get { return objectName; }
		}

		public object InstanceID
		{
			// Returns the long ID as an object.
			get { return instanceID; }
		}

		public string Name
		{
			get { return name; }
		}
	}
}
