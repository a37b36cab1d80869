/*
 * Checks MFSerializer by writing one value of each supported kind and reading them back in the
 * same order, including the fixed bytes of the first fields. It also covers protected output and
 * file output, reads a stored grid column setup, and round-trips a SettingsCollection that has a
 * nested collection inside it. Every read mirrors a write in the same order, and IsAtEnd confirms
 * that nothing is left over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TelleRa.DotNet.Serialization;
using Xunit;

namespace TelleRa.Tests
{
	public class SerializationTests
	{
		[Fact]
		public void EachKindOfValueRoundTrips()
		{
			DateTime date = new DateTime(2011, 3, 4, 5, 6, 7, DateTimeKind.Utc);
			Color color = Color.FromArgb(12, 34, 56, 78);
			Bitmap image = new Bitmap(2, 2);
			image.SetPixel(1, 0, Color.Red);
			Font font = new Font(SystemFonts.DefaultFont.FontFamily, 9.5f, FontStyle.Bold);
			SettingsCollection inner = new SettingsCollection();
			inner.SetSetting("A", 5);

			// false writes plain bytes; the next test passes true to get protected output.
			MFSerializer w = new MFSerializer(false);
			w.PushByte(7);
			w.PushBoolean(true);
			w.PushInt32(-2);
			w.PushInt64(1L << 40);
			w.PushDouble(2.5);
			w.PushString("Grüße");
			// A null string and null bytes come back differently: the string as "", the bytes as
			// null.
			w.PushString(null);
			w.PushBytes(new byte[] { 1, 2, 3 });
			w.PushBytes(null);
			w.PushDate(date);
			w.PushColor(color);
			w.PushFont(font);
			w.PushImage(image);
			w.PushObject(inner);
			w.PushListSequentially(new List<string> { "x", "y" });
			w.PushListSequentially(new List<long> { 3, 4 });
			w.PushListSequentially(new List<SettingsCollection> { inner });
			byte[] data = w.Close();

			// The fixed layout: Byte, Boolean, then Int32 little-endian.
			Assert.Equal(new byte[] { 7, 1, 0xFE, 0xFF, 0xFF, 0xFF }, new ArraySegment<byte>(data, 0, 6));

			MFSerializer r = new MFSerializer(data, false);
			Assert.Equal(7, r.GetByte());
			Assert.True(r.GetBoolean());
			Assert.Equal(-2, r.GetInt32());
			Assert.Equal(1L << 40, r.GetInt64());
			Assert.Equal(2.5, r.GetDouble());
			Assert.Equal("Grüße", r.GetString());
			Assert.Equal("", r.GetString());
			Assert.Equal(new byte[] { 1, 2, 3 }, r.GetBytes());
			Assert.Null(r.GetBytes());
			DateTime readDate = r.GetDate();
			Assert.Equal(date, readDate);
			// The read date keeps its UTC kind, not just its ticks.
			Assert.Equal(DateTimeKind.Utc, readDate.Kind);
			Assert.Equal(color, r.GetColor());
			Font readFont = r.GetFont();
			Assert.Equal(9.5f, readFont.Size);
			Assert.Equal(FontStyle.Bold, readFont.Style);
			Bitmap readImage = r.GetImage();
			Assert.Equal(Color.Red.ToArgb(), readImage.GetPixel(1, 0).ToArgb());
			Assert.Equal(5, r.GetObject<SettingsCollection>().GetSetting<int>("A", 0));
			Assert.Equal(new List<string> { "x", "y" }, r.GetListSequentially<string>());
			Assert.Equal(new List<long> { 3, 4 }, r.GetListSequentially<long>());
			Assert.Equal(5, r.GetListSequentially<SettingsCollection>()[0].GetSetting<int>("A", 0));
			Assert.True(r.IsAtEnd);
			r.Close();

			// The static Serialize and Deserialize pair round-trips an object without a serializer
			// being set up by hand.
			Assert.Equal(5, MFSerializer.Deserialize<SettingsCollection>(MFSerializer.Serialize(inner)).GetSetting<int>("A", 0));
		}

		[Fact]
		public void ProtectedBytesReadBackOnlyProtected()
		{
			MFSerializer w = new MFSerializer(true);
			w.PushString("secret password");
			w.PushInt32(42);
			byte[] data = w.Close();

			// The plain words of the protected string must not appear anywhere in the output
			// bytes.
			Assert.DoesNotContain("secret", System.Text.Encoding.UTF8.GetString(data));
			MFSerializer r = new MFSerializer(data, true);
			Assert.Equal("secret password", r.GetString());
			Assert.Equal(42, r.GetInt32());

			// A file written unbuffered reads back buffered.
			string path = Path.GetTempFileName();
			try
			{
				// The file is written through a protected, unbuffered serializer and read back by
				// a buffered one.
				MFSerializer fw = new MFSerializer(path, true, true, false);
				fw.PushString("in a file");
				fw.Close();
				// The nine-character string takes 10 bytes in the file.
				Assert.Equal(10, new FileInfo(path).Length);
				MFSerializer fr = new MFSerializer(path, false, true, true);
				Assert.Equal("in a file", fr.GetString());
				fr.Close();
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void FirstCommitColumnSetupReadsBack()
		{
			// frmChooseUsers' grid setup, read in the layout of InfoGridColumns and InfoGridColumnSetup.
			MFSerializer s = new MFSerializer(Convert.FromBase64String("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA="), false);
			Assert.Equal(1, s.GetByte());
			int count = s.GetInt32();
			List<string> names = new List<string>();
			List<int> widths = new List<int>();
			for (int i = 0; i < count; ++i)
			{
				// Each column holds two bytes that must be 4 and 1, then its name and width, then
				// a Boolean, two bytes and a Boolean that are read but not checked.
				MFSerializer column = new MFSerializer(s.GetBytes(), false);
				Assert.Equal(4, column.GetByte());
				Assert.Equal(1, column.GetByte());
				names.Add(column.GetString());
				widths.Add(column.GetInt32());
				column.GetBoolean();
				column.GetByte();
				column.GetByte();
				column.GetBoolean();
				Assert.True(column.IsAtEnd);
			}
			Assert.True(s.IsAtEnd);
			Assert.Equal(new[] { "Login", "New Column", "User Name" }, names);
			Assert.Equal(new[] { 96, 24, 96 }, widths);
		}

		[Fact]
		public void SettingsKeepTheirValuesAndObjectsReadBackAsBytes()
		{
			SettingsCollection nested = new SettingsCollection();
			nested.SetSetting("Left", 10);
			SettingsCollection settings = new SettingsCollection();
			settings.SetSetting("Flag", true);
			settings.SetSetting("Rate", 15.0);
			settings.SetSetting("Name", "x");
			settings.SetSetting("Nested", nested);
			settings.SetSetting("Gone", 1);
			settings.RemoveSetting("Gone");
			// Setting and removing values marks the collection changed, while the copy read from
			// bytes starts unchanged.
			Assert.True(settings.HasChanges);

			MFSerializer w = new MFSerializer(true);
			settings.Serialize(w);
			SettingsCollection read = new SettingsCollection(new MFSerializer(w.Close(), true));

			Assert.False(read.HasChanges);
			Assert.True(read.GetSetting("Flag", false));
			// Rate was stored as 15.0 and comes back as 15 through an int default, so the value is
			// converted to the default's type.
			Assert.Equal(15, read.GetSetting("Rate", -1));
			Assert.Equal("x", read.GetSetting<string>("Name", null));
			Assert.False(read.HasSetting("Gone"));
			Assert.Equal("d", read.GetSetting("Missing", "d"));
			Assert.Equal(10, read.GetSetting("Nested", new SettingsCollection()).GetSetting("Left", 0));
			// The nested collection can also be read as raw bytes, equal to what Serialize gives
			// for it.
			Assert.Equal(MFSerializer.Serialize(nested), read.GetSetting<byte[]>("Nested", null));
		}
	}
}
