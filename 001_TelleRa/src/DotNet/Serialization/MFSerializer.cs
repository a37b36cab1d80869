using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace TelleRa.DotNet.Serialization
{
	/// <summary>
	/// Writes or reads a stream of values in a fixed binary layout: Byte 1 byte, Boolean 1 byte,
	/// Int32 4 and Int64 8 bytes little-endian, Double 8 bytes, String a 7-bit length then UTF-8,
	/// Bytes an Int32 length (-1 for null) then the bytes. A serializer made with no data writes;
	/// one made from bytes or an existing file reads. Protected serializers encode every byte with
	/// a position-keyed mask, so the same bytes must be read back protected.
	/// </summary>
	public class MFSerializer
	{
		private Stream stream;
		private MemoryStream memory;
		private BinaryWriter writer;
		private BinaryReader reader;
		private string filePath;
		private byte[] closedBytes;
		private bool closed;
		private Dictionary<string, object> contexts = new Dictionary<string, object>();

		/// <summary>A new serializer that writes to memory; Close returns the bytes.</summary>
		public MFSerializer(bool Protected)
			: this(Protected, true)
		{
		}

		/// <summary>
		/// Buffered has no effect in memory; it is kept for the file form, where it decides whether
		/// the file is read or written in one piece.
		/// </summary>
		public MFSerializer(bool Protected, bool Buffered)
		{
			memory = new MemoryStream();
			Open(memory, Protected, true);
		}

		/// <summary>A serializer that reads the given bytes.</summary>
		public MFSerializer(byte[] Data, bool Protected)
		{
			memory = new MemoryStream(Data, false);
			Open(memory, Protected, false);
		}

		public MFSerializer(string FilePath, bool Write, bool Protected)
			: this(FilePath, Write, Protected, false)
		{
		}

		/// <summary>
		/// A serializer over a file. Buffered reads the whole file at once, or writes it only on
		/// Close, so a failed write leaves the old file as it was.
		/// </summary>
		public MFSerializer(string FilePath, bool Write, bool Protected, bool Buffered)
		{
			if (Buffered)
			{
				if (Write)
				{
					filePath = FilePath;
					memory = new MemoryStream();
					Open(memory, Protected, true);
				}
				else
				{
					memory = new MemoryStream(File.ReadAllBytes(FilePath), false);
					Open(memory, Protected, false);
				}
			}
			else
			{
				Stream file = Write ? new FileStream(FilePath, FileMode.Create, FileAccess.Write) : new FileStream(FilePath, FileMode.Open, FileAccess.Read);
				Open(file, Protected, Write);
			}
		}

		private void Open(Stream Inner, bool Protected, bool Write)
		{
			stream = Protected ? new ProtectedStream(Inner) : Inner;
			if (Write)
				writer = new BinaryWriter(stream, new UTF8Encoding(false));
			else
				reader = new BinaryReader(stream, new UTF8Encoding(false));
		}

		/// <summary>
		/// Ends the serializer. A memory writer returns the bytes written (the same bytes on every
		/// later call); every other form returns null.
		/// </summary>
		public byte[] Close()
		{
			if (closed)
				return closedBytes;
			closed = true;
			if (writer != null)
			{
				writer.Flush();
				if (memory != null)
				{
					if (filePath != null)
						File.WriteAllBytes(filePath, memory.ToArray());
					else
						closedBytes = memory.ToArray();
				}
			}
			stream.Close();
			return closedBytes;
		}

		/// <summary>The number of bytes written, or the size of the data being read.</summary>
		public long Length
		{
			get
			{
				if (writer != null)
					writer.Flush();
				return stream.Length;
			}
		}

		/// <summary>True when a reading serializer has no more bytes.</summary>
		public bool IsAtEnd
		{
			get { return stream.Position >= stream.Length; }
		}

		//Contexts: named objects that nested readers and writers look up
		public void AddContext(string Name, object Value)
		{
			contexts[Name] = Value;
		}

		public object GetContext(string Name)
		{
			object value;
			contexts.TryGetValue(Name, out value);
			return value;
		}

		public bool HasContext(string Name)
		{
			return contexts.ContainsKey(Name);
		}

		public void RemoveContext(string Name)
		{
			contexts.Remove(Name);
		}

		//Writing
		public void PushByte(byte Value)
		{
			writer.Write(Value);
		}

		public void PushBoolean(bool Value)
		{
			writer.Write(Value);
		}

		public void PushInt32(int Value)
		{
			writer.Write(Value);
		}

		public void PushInt64(long Value)
		{
			writer.Write(Value);
		}

		public void PushDouble(double Value)
		{
			writer.Write(Value);
		}

		/// <summary>A null string is written as an empty one.</summary>
		public void PushString(string Value)
		{
			writer.Write(Value ?? "");
		}

		public void PushBytes(byte[] Value)
		{
			if (Value == null)
			{
				writer.Write(-1);
				return;
			}
			writer.Write(Value.Length);
			writer.Write(Value);
		}

		/// <summary>The date and its kind, as DateTime.ToBinary.</summary>
		public void PushDate(DateTime Value)
		{
			writer.Write(Value.ToBinary());
		}

		public void PushColor(Color Value)
		{
			writer.Write(Value.ToArgb());
		}

		/// <summary>Family name, size, style and unit.</summary>
		public void PushFont(Font Value)
		{
			PushString(Value.FontFamily.Name);
			PushDouble(Value.Size);
			PushInt32((int)Value.Style);
			PushInt32((int)Value.Unit);
		}

		/// <summary>The image as PNG bytes; null as a null byte block.</summary>
		public void PushImage(Image Value)
		{
			if (Value == null)
			{
				PushBytes(null);
				return;
			}
			using (MemoryStream ms = new MemoryStream())
			{
				Value.Save(ms, ImageFormat.Png);
				PushBytes(ms.ToArray());
			}
		}

		/// <summary>The object writes itself; nothing goes before it.</summary>
		public void PushObject<T>(T Value)
		{
			((MFISerialize)Value).Serialize(this);
		}

		/// <summary>The count, then each item one after the other. A null list is written as empty.</summary>
		public void PushListSequentially<T>(IEnumerable<T> Values)
		{
			List<T> items = Values == null ? new List<T>() : new List<T>(Values);
			PushInt32(items.Count);
			foreach (T item in items)
				PushValue(item, typeof(T));
		}

		private void PushValue(object Value, Type ValueType)
		{
			if (ValueType == typeof(string))
				PushString((string)Value);
			else if (ValueType == typeof(long))
				PushInt64((long)Value);
			else if (ValueType == typeof(int))
				PushInt32((int)Value);
			else if (ValueType == typeof(byte))
				PushByte((byte)Value);
			else if (ValueType == typeof(bool))
				PushBoolean((bool)Value);
			else if (ValueType == typeof(double))
				PushDouble((double)Value);
			else if (ValueType == typeof(DateTime))
				PushDate((DateTime)Value);
			else if (ValueType == typeof(byte[]))
				PushBytes((byte[])Value);
			else if (ValueType == typeof(Color))
				PushColor((Color)Value);
			else
				((MFISerialize)Value).Serialize(this);
		}

		//Reading
		public byte GetByte()
		{
			return reader.ReadByte();
		}

		public bool GetBoolean()
		{
			return reader.ReadBoolean();
		}

		public int GetInt32()
		{
			return reader.ReadInt32();
		}

		public long GetInt64()
		{
			return reader.ReadInt64();
		}

		public double GetDouble()
		{
			return reader.ReadDouble();
		}

		public string GetString()
		{
			return reader.ReadString();
		}

		public byte[] GetBytes()
		{
			int length = reader.ReadInt32();
			if (length < 0)
				return null;
			byte[] data = reader.ReadBytes(length);
			if (data.Length != length)
				throw new EndOfStreamException();
			return data;
		}

		public DateTime GetDate()
		{
			return DateTime.FromBinary(reader.ReadInt64());
		}

		/// <summary>
		/// Dates as the older formats stored them: ticks when HasTicks, else an OLE automation date.
		/// </summary>
		public DateTime OldGetDate(bool HasTicks)
		{
			if (HasTicks)
				return new DateTime(reader.ReadInt64());
			return DateTime.FromOADate(reader.ReadDouble());
		}

		public Color GetColor()
		{
			return Color.FromArgb(reader.ReadInt32());
		}

		public Font GetFont()
		{
			string family = GetString();
			float size = (float)GetDouble();
			FontStyle style = (FontStyle)GetInt32();
			GraphicsUnit unit = (GraphicsUnit)GetInt32();
			return new Font(family, size, style, unit);
		}

		public Bitmap GetImage()
		{
			byte[] data = GetBytes();
			if (data == null)
				return null;
			// The bitmap is copied so that it does not depend on the stream staying open.
			using (MemoryStream ms = new MemoryStream(data))
			using (Bitmap image = new Bitmap(ms))
				return new Bitmap(image);
		}

		/// <summary>Builds a T through its constructor that takes an MFSerializer.</summary>
		public T GetObject<T>()
		{
			return (T)GetValue(typeof(T));
		}

		public List<T> GetListSequentially<T>()
		{
			int count = GetInt32();
			List<T> items = new List<T>(Math.Max(count, 0));
			for (int i = 0; i < count; ++i)
				items.Add((T)GetValue(typeof(T)));
			return items;
		}

		/// <summary>
		/// The older list layout: the count, then each item behind a presence byte (0 for a null
		/// item).
		/// </summary>
		public List<T> OldGetArrayListDirect<T>()
		{
			int count = GetInt32();
			List<T> items = new List<T>(Math.Max(count, 0));
			for (int i = 0; i < count; ++i)
				items.Add(GetByte() == 0 ? default(T) : (T)GetValue(typeof(T)));
			return items;
		}

		private object GetValue(Type ValueType)
		{
			if (ValueType == typeof(string))
				return GetString();
			if (ValueType == typeof(long))
				return GetInt64();
			if (ValueType == typeof(int))
				return GetInt32();
			if (ValueType == typeof(byte))
				return GetByte();
			if (ValueType == typeof(bool))
				return GetBoolean();
			if (ValueType == typeof(double))
				return GetDouble();
			if (ValueType == typeof(DateTime))
				return GetDate();
			if (ValueType == typeof(byte[]))
				return GetBytes();
			if (ValueType == typeof(Color))
				return GetColor();

			ConstructorInfo ctor = ValueType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(MFSerializer) }, null);
			if (ctor == null)
				throw new InvalidOperationException(ValueType.FullName + " has no constructor that reads an MFSerializer.");
			try
			{
				return ctor.Invoke(new object[] { this });
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		//Whole objects
		/// <summary>The object's bytes, unprotected.</summary>
		public static byte[] Serialize(MFISerialize Object)
		{
			MFSerializer serializer = new MFSerializer(false);
			Object.Serialize(serializer);
			return serializer.Close();
		}

		public static T Deserialize<T>(byte[] Data)
		{
			MFSerializer serializer = new MFSerializer(Data, false);
			try
			{
				return serializer.GetObject<T>();
			}
			finally
			{
				serializer.Close();
			}
		}

		/// <summary>
		/// Masks each byte with a value worked out from its position, so the encoding can be
		/// streamed and is its own inverse.
		/// </summary>
		private class ProtectedStream : Stream
		{
			private Stream inner;

			public ProtectedStream(Stream Inner)
			{
				inner = Inner;
			}

			private static byte Mask(long Position)
			{
				uint x = (uint)Position * 2654435761u + 0x5A17C3E9u;
				x ^= x >> 15;
				x *= 0x2C1B3C6Du;
				x ^= x >> 12;
				return (byte)(x ^ (x >> 24));
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				long start = inner.Position;
				int read = inner.Read(buffer, offset, count);
				for (int i = 0; i < read; ++i)
					buffer[offset + i] ^= Mask(start + i);
				return read;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				long start = inner.Position;
				byte[] masked = new byte[count];
				for (int i = 0; i < count; ++i)
					masked[i] = (byte)(buffer[offset + i] ^ Mask(start + i));
				inner.Write(masked, 0, count);
			}

			public override bool CanRead { get { return inner.CanRead; } }
			public override bool CanSeek { get { return inner.CanSeek; } }
			public override bool CanWrite { get { return inner.CanWrite; } }
			public override long Length { get { return inner.Length; } }
			public override long Position { get { return inner.Position; } set { inner.Position = value; } }
			public override void Flush() { inner.Flush(); }
			public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
			public override void SetLength(long value) { inner.SetLength(value); }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					inner.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
