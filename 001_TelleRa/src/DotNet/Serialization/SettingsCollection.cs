/*
 * Keeps named settings in a managed dictionary and writes them to, or reads them from, an
 * MFSerializer in one layout: a version byte, a count, then for each setting its name, a type tag
 * and the value. SetSetting stores objects that serialize themselves as bytes, and GetSetting
 * rebuilds them on request. Every edit through the setters and removers raises HasChanges, which
 * stays set until ClearChanges. On disposal a native collection pointer is freed only when isOwner
 * is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Serialization
{
	public class SettingsCollection : MFISerialize, IDisposable
	{
		unsafe private TelleRa.Serialization.SettingsCollection* settings;
		internal unsafe SettingsCollection(TelleRa.Serialization.SettingsCollection* Settings)
		{
			// A wrapped native collection is borrowed, so DeleteObject leaves it to its owner.
			isOwner = false;
			settings = Settings;
		}

		public SettingsCollection()
		{
		}

		/// <summary>Reads the settings that Serialize wrote.</summary>
		public SettingsCollection(MFSerializer Serializer)
		{
			// The version byte is read to reach the count; no branch depends on it.
			byte version = Serializer.GetByte();
			int count = Serializer.GetInt32();
			// values can be filled here because field initializers run before the constructor
			// body.
			for (int i = 0; i < count; ++i)
			{
				string name = Serializer.GetString();
				// Tags match Serialize, 1 for bool through 8 for byte; any other tag, including
				// the 0 written for null, stores null and reads no value. A repeated name keeps
				// its last value.
				switch (Serializer.GetByte())
				{
					case 1: values[name] = Serializer.GetBoolean(); break;
					case 2: values[name] = Serializer.GetInt32(); break;
					case 3: values[name] = Serializer.GetInt64(); break;
					case 4: values[name] = Serializer.GetDouble(); break;
					case 5: values[name] = Serializer.GetString(); break;
					case 6: values[name] = Serializer.GetBytes(); break;
					case 7: values[name] = Serializer.GetDate(); break;
					case 8: values[name] = Serializer.GetByte(); break;
					default: values[name] = null; break;
				}
			}
		}

		//private members
		private bool isOwner;
		// Objects that serialize themselves are kept as their bytes, so a setting can be read
		// back either as the object or as those bytes.
		private Dictionary<string, object> values = new Dictionary<string, object>();
		private bool hasChanges;

		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (isOwner)
			{
				if (settings != (TelleRa.Serialization.SettingsCollection*)0)
				{
					TelleRa.Serialization.SettingsCollection* tmp;
					tmp = settings;
					NativeMethods.SettingsCollection_delete(tmp);
					NativeMethods.Delete(tmp);
					settings = (TelleRa.Serialization.SettingsCollection*)0;
				}
			}
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		/// <summary>The named setting, or Default when it is not set.</summary>
		public T GetSetting<T>(string Name, T Default)
		{
			object value;
			if (!values.TryGetValue(Name, out value) || value == null)
				return Default;
			if (value is T)
				return (T)value;
			if (value is byte[])
				return MFSerializer.Deserialize<T>((byte[])value);
			// Other stored types are converted with the invariant culture: an int 5 read as long
			// gives 5L, and a string "1.5" read as double gives 1.5 whatever the current culture;
			// a conversion that cannot be done throws to the caller.
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public void SetSetting(string Name, object Value)
		{
			if (Value is MFISerialize)
				Value = MFSerializer.Serialize((MFISerialize)Value);
			values[Name] = Value;
			// Set even when the same value is written again.
			hasChanges = true;
		}

		public bool HasSetting(string Name)
		{
			return values.ContainsKey(Name);
		}

		public void RemoveSetting(string Name)
		{
			// Only removing a name that was present counts as a change.
			if (values.Remove(Name))
				hasChanges = true;
		}

		public void RemoveAllSettings()
		{
			values.Clear();
			hasChanges = true;
		}

		/// <summary>True once a setting changed since the collection was read or last saved.</summary>
		public bool HasChanges
		{
			get { return hasChanges; }
		}

		internal void ClearChanges()
		{
			hasChanges = false;
		}

		/// <summary>A version byte, the count, then each name with a type byte and its value.</summary>
		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	// version
			Serializer.PushInt32(values.Count);
			foreach (KeyValuePair<string, object> setting in values)
			{
				Serializer.PushString(setting.Key);
				object value = setting.Value;
				// Boxed int, long and byte are distinct types, so each keeps its own tag; a
				// setting "A" holding 5 writes tag 2 and then 5. Any type outside the list, such
				// as float or decimal, throws after the earlier settings have already been pushed.
				if (value is bool) { Serializer.PushByte(1); Serializer.PushBoolean((bool)value); }
				else if (value is int) { Serializer.PushByte(2); Serializer.PushInt32((int)value); }
				else if (value is long) { Serializer.PushByte(3); Serializer.PushInt64((long)value); }
				else if (value is double) { Serializer.PushByte(4); Serializer.PushDouble((double)value); }
				else if (value is string) { Serializer.PushByte(5); Serializer.PushString((string)value); }
				else if (value is byte[]) { Serializer.PushByte(6); Serializer.PushBytes((byte[])value); }
				else if (value is DateTime) { Serializer.PushByte(7); Serializer.PushDate((DateTime)value); }
				else if (value is byte) { Serializer.PushByte(8); Serializer.PushByte((byte)value); }
				else if (value == null) Serializer.PushByte(0);
				else throw new InvalidOperationException("The setting \"" + setting.Key + "\" holds a " + value.GetType().Name + ", which cannot be saved.");
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
