/*
 * Stores a configuration object as bytes through reflection: a version byte, then every instance
 * field declared on the concrete type, in metadata order. Each field is written by a type switch
 * that Read mirrors case for case. Fields typed object carry a tag byte naming their kind. Nested
 * self-serializing objects carry a presence flag and are rebuilt through their constructor that
 * takes a serializer. Reading stops at the end of the bytes, so fields appended later keep their
 * defaults on older data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The managed half that the built-in workflow function configurations share. A configuration is
    /// stored in its workflow line's Parameters: a version byte, then each field of the class in
    /// declaration order (the native block pointers aside).
    /// </summary>
    public abstract class WorkflowFunctionConfig : MFISerialize
    {
        const byte version = 1;

        protected WorkflowFunctionConfig()
        {
        }

        /// <summary>
        /// Reads the fields back; they start from their defaults, so a field added later keeps its
        /// default when older bytes end first.
        /// </summary>
        protected WorkflowFunctionConfig(MFSerializer Serializer)
        {
            // The version byte is skipped; its value does not change how the fields are read.
            Serializer.GetByte();
            foreach (FieldInfo field in GetStoredFields())
            {
                if (Serializer.IsAtEnd)
                    break;
                field.SetValue(this, Read(Serializer, field.FieldType));
            }
        }

        /// <summary>
        /// A new configuration with its defaults when Parameters is empty, else the one stored.
        /// </summary>
        protected static T GetConfig<T>(byte[] Parameters) where T : WorkflowFunctionConfig
        {
            // A non-public parameterless constructor is allowed here, and it gives the field
            // defaults for a line with no saved configuration.
            if (Parameters == null || Parameters.Length == 0)
                return (T)Activator.CreateInstance(typeof(T), true);
            return MFSerializer.Deserialize<T>(Parameters);
        }

        public byte[] SaveToBytes()
        {
            return MFSerializer.Serialize(this);
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(version);
            foreach (FieldInfo field in GetStoredFields())
                Write(Serializer, field.FieldType, field.GetValue(this));
        }

        List<FieldInfo> GetStoredFields()
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            // DeclaredOnly keeps just the concrete type's own fields, so fields inherited from an
            // intermediate configuration class are not stored. Pointer fields and NonSerialized
            // fields are skipped.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.FieldType.IsPointer && !field.IsNotSerialized)
                    fields.Add(field);
            }
            // Reflection does not promise an order, so sorting by metadata token gives the writer
            // and the reader the same order. A new field must go last for older bytes to keep
            // lining up.
            fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
            return fields;
        }

        static void Write(MFSerializer Serializer, Type ValueType, object Value)
        {
            if (ValueType == typeof(string))
                Serializer.PushString((string)Value);
            else if (ValueType == typeof(bool))
                Serializer.PushBoolean((bool)Value);
            else if (ValueType == typeof(byte))
                Serializer.PushByte((byte)Value);
            else if (ValueType == typeof(int))
                Serializer.PushInt32((int)Value);
            else if (ValueType == typeof(uint))
                Serializer.PushInt32((int)(uint)Value);
            else if (ValueType == typeof(long))
                Serializer.PushInt64((long)Value);
            else if (ValueType == typeof(double))
                Serializer.PushDouble((double)Value);
            else if (ValueType.IsEnum)
                Serializer.PushInt64(Convert.ToInt64(Value));
            else if (ValueType == typeof(DateTime))
                Serializer.PushDate((DateTime)Value);
            else if (ValueType == typeof(Color))
                Serializer.PushColor((Color)Value);
            else if (ValueType == typeof(Size))
            {
                Serializer.PushInt32(((Size)Value).Width);
                Serializer.PushInt32(((Size)Value).Height);
            }
            else if (ValueType == typeof(byte[]))
                Serializer.PushBytes((byte[])Value);
            else if (ValueType == typeof(object))
                WriteTagged(Serializer, Value);
            else if (typeof(MFISerialize).IsAssignableFrom(ValueType))
            {
                // The presence flag written before the object lets null round-trip; Read rebuilds
                // the object through its type's constructor that takes a serializer.
                Serializer.PushBoolean(Value != null);
                if (Value != null)
                    ((MFISerialize)Value).Serialize(Serializer);
            }
            else if (ValueType.IsArray || ValueType.IsGenericType && ValueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = ValueType.IsArray ? ValueType.GetElementType() : ValueType.GetGenericArguments()[0];
                IList items = (IList)Value;
                // The count is -1 for a null list, which keeps null apart from empty. Items are
                // written with the element type, so object elements get tagged.
                Serializer.PushInt32(items == null ? -1 : items.Count);
                if (items != null)
                    foreach (object item in items)
                        Write(Serializer, itemType, item);
            }
            else if (ValueType == typeof(Dictionary<string, string>))
            {
                Dictionary<string, string> items = (Dictionary<string, string>)Value;
                Serializer.PushInt32(items == null ? -1 : items.Count);
                if (items != null)
                    foreach (KeyValuePair<string, string> item in items)
                    {
                        Serializer.PushString(item.Key);
                        Serializer.PushString(item.Value);
                    }
            }
            else
                throw new NotSupportedException("A workflow configuration cannot store a value of type " + ValueType.FullName + ".");
        }

        static object Read(MFSerializer Serializer, Type ValueType)
        {
            if (ValueType == typeof(string))
                return Serializer.GetString();
            if (ValueType == typeof(bool))
                return Serializer.GetBoolean();
            if (ValueType == typeof(byte))
                return Serializer.GetByte();
            if (ValueType == typeof(int))
                return Serializer.GetInt32();
            // A uint travels as the 32 bits of an int, so 4294967295 is stored as -1 and read back
            // as 4294967295.
            if (ValueType == typeof(uint))
                return (uint)Serializer.GetInt32();
            if (ValueType == typeof(long))
                return Serializer.GetInt64();
            if (ValueType == typeof(double))
                return Serializer.GetDouble();
            // Enums travel as Int64 whatever their underlying type.
            if (ValueType.IsEnum)
                return Enum.ToObject(ValueType, Serializer.GetInt64());
            if (ValueType == typeof(DateTime))
                return Serializer.GetDate();
            if (ValueType == typeof(Color))
                return Serializer.GetColor();
            // Width is read before height, matching Write, because the arguments are evaluated
            // left to right.
            if (ValueType == typeof(Size))
                return new Size(Serializer.GetInt32(), Serializer.GetInt32());
            if (ValueType == typeof(byte[]))
                return Serializer.GetBytes();
            if (ValueType == typeof(object))
                return ReadTagged(Serializer);
            if (typeof(MFISerialize).IsAssignableFrom(ValueType))
                return Serializer.GetBoolean() ? ReadObject(Serializer, ValueType) : null;
            if (ValueType.IsArray || ValueType.IsGenericType && ValueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                int count = Serializer.GetInt32();
                if (count < 0)
                    return null;
                Type itemType = ValueType.IsArray ? ValueType.GetElementType() : ValueType.GetGenericArguments()[0];
                // A List<> needs a parameterless constructor; an array is created at full size and
                // filled by index.
                IList items = ValueType.IsArray ? Array.CreateInstance(itemType, count) : (IList)Activator.CreateInstance(ValueType);
                for (int i = 0; i < count; i++)
                {
                    if (ValueType.IsArray)
                        items[i] = Read(Serializer, itemType);
                    else
                        items.Add(Read(Serializer, itemType));
                }
                return items;
            }
            if (ValueType == typeof(Dictionary<string, string>))
            {
                int count = Serializer.GetInt32();
                if (count < 0)
                    return null;
                Dictionary<string, string> items = new Dictionary<string, string>();
                for (int i = 0; i < count; i++)
                    items[Serializer.GetString()] = Serializer.GetString();
                return items;
            }
            throw new NotSupportedException("A workflow configuration cannot store a value of type " + ValueType.FullName + ".");
        }

        /// <summary>
        /// A value of any of the kinds above behind a byte naming its kind (0 for null); objects
        /// that serialize themselves also carry their type name.
        /// </summary>
        static readonly Type[] taggedTypes = { null, typeof(string), typeof(bool), typeof(byte), typeof(int), typeof(long), typeof(double), typeof(DateTime), typeof(Color), typeof(byte[]) };

        static void WriteTagged(MFSerializer Serializer, object Value)
        {
            if (Value is MFISerialize)
            {
                // A self-serializing object takes the tag one past the table (10), followed by its
                // assembly-qualified type name.
                Serializer.PushByte((byte)taggedTypes.Length);
                Serializer.PushString(Value.GetType().AssemblyQualifiedName);
                ((MFISerialize)Value).Serialize(Serializer);
                return;
            }
            // Any other value must match a table type exactly: an int 7 is written as tag 4 and
            // then its Int32, while a uint, enum or Size throws. Reordering the table changes the
            // meaning of stored tags.
            int tag = Value == null ? 0 : Array.IndexOf(taggedTypes, Value.GetType());
            if (tag < 0)
                throw new NotSupportedException("A workflow configuration cannot store a value of type " + Value.GetType().FullName + ".");
            Serializer.PushByte((byte)tag);
            if (tag > 0)
                Write(Serializer, taggedTypes[tag], Value);
        }

        static object ReadTagged(MFSerializer Serializer)
        {
            byte tag = Serializer.GetByte();
            // Type.GetType with true throws when the stored type name cannot be loaded.
            if (tag == taggedTypes.Length)
                return ReadObject(Serializer, Type.GetType(Serializer.GetString(), true));
            return tag == 0 ? null : Read(Serializer, taggedTypes[tag]);
        }

        static object ReadObject(MFSerializer Serializer, Type ObjectType)
        {
            try
            {
                // Finds a constructor that takes the serializer, public or not, and unwraps the
                // reflection wrapper so the caller gets the constructor's own exception.
                return Activator.CreateInstance(ObjectType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { Serializer }, null);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
