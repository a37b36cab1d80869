using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// A file held as a value: its name, its extension (without the dot) and its bytes. Pictures
	/// are kept as PNG.
	/// </summary>
	public unsafe partial class ResultBlobValue
	{
		private string name;
		private string extension;
		private byte[] data;

		public ResultBlobValue(Bitmap Image, string Name)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Image.Save(stream, ImageFormat.Png);
				data = stream.ToArray();
			}
			name = Name;
			extension = "PNG";
		}

		public ResultBlobValue(string Name, byte[] Data, string Extension)
		{
			name = Name;
			data = Data ?? new byte[0];
			extension = (Extension ?? "").TrimStart('.');
		}

		public int Length
		{
			get { return data.Length; }
		}

		public string Extension
		{
			get { return extension; }
		}

		/// <summary>
		/// The name with its extension, e.g. "Photo.PNG".
		/// </summary>
		public string FullFileName
		{
			get { return extension.Length == 0 ? name : name + "." + extension; }
		}

		/// <summary>
		/// A key that is the same for the same bytes, for caching what is drawn from them.
		/// </summary>
		public string DataUniqueID
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
					return Convert.ToBase64String(sha.ComputeHash(data));
			}
		}

		public byte[] GetData()
		{
			return data;
		}

		public Bitmap GetAsBitmap()
		{
			using (MemoryStream stream = new MemoryStream(data))
			using (Bitmap image = new Bitmap(stream))
				return new Bitmap(image);
		}

		public void SaveToFile(string FileName)
		{
			File.WriteAllBytes(FileName, data);
		}

		public override string ToString()
		{
			return FullFileName;
		}

		private bool IsPicture()
		{
			switch (extension.ToUpper())
			{
				case "PNG":
				case "JPG":
				case "JPEG":
				case "BMP":
				case "GIF":
					return true;
				default:
					return false;
			}
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushString(name);
			Serializer.PushString(extension);
			Serializer.PushBytes(data);
		}

		internal ResultBlobValue(MFSerializer Serializer)
		{
			name = Serializer.GetString();
			extension = Serializer.GetString();
			data = Serializer.GetBytes() ?? new byte[0];
		}
	}
}
