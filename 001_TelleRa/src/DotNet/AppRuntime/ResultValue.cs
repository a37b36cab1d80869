/*
 * Converts a value to the form its result type stores and writes or reads it through MFSerializer.
 * The public constructor passes the input through ConvertValue, which uses GetValueType to pick a
 * storage form, so IsNull also covers input that failed to convert. Serialize writes the type
 * number, a has-value flag and then the value in its storage form; the serializer constructor
 * reads the same fields in the same order and picks its reader from the restored type.
 */
using System;
using System.Drawing;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// One value of a step or grid cell, held in the form its result type keeps: text, a date, a
	/// whole or decimal number, a blob or a grid. A value that does not convert to the type is
	/// null.
	/// </summary>
	public unsafe partial class ResultValue : MFISerialize
	{
		private ResultType resultType;
		private object value;

		public ResultValue(object Value, ResultType Type)
		{
			resultType = Type;
			// ConvertValue yields null for null, DBNull or input that throws a format, cast or
			// overflow error: "abc" with ResultType.Integer throws FormatException, so the value
			// is null.
			value = ConvertValue(Value, Type);
		}

		public ResultType ResultType
		{
			get { return resultType; }
		}

		public ResultValueType ValueType
		{
			get { return GetValueType(resultType); }
		}

		public bool IsNull
		{
			get { return value == null; }
		}

		public object GetValueAsObject()
		{
			return value;
		}

		public override string ToString()
		{
			return value == null ? "" : value.ToString();
		}

		internal static ResultValueType GetValueType(ResultType Type)
		{
			switch (Type)
			{
				case ResultType.DateTime:
				case ResultType.Date:
					return ResultValueType.DateTime;
				case ResultType.Integer:
					return ResultValueType.Int64;
				case ResultType.Double:
				case ResultType.Currency:
					return ResultValueType.Double;
				case ResultType.File:
				case ResultType.Drawing:
				case ResultType.Sound:
				case ResultType.Photo:
				case ResultType.DigitalSignature:
				case ResultType.FingerprintData:
				case ResultType.Video:
				case ResultType.Blob:
					return ResultValueType.Blob;
				case ResultType.MultiValueGrid:
					return ResultValueType.Grid;
				// Every result type not listed above, including any added to the enum later, is
				// kept as text.
				default:
					return ResultValueType.String;
			}
		}

		private static object ConvertValue(object Value, ResultType Type)
		{
			if (Value == null || Value is DBNull)
				return null;
			try
			{
				switch (GetValueType(Type))
				{
					case ResultValueType.DateTime:
						return Convert.ToDateTime(Value);
					case ResultValueType.Int64:
						return Convert.ToInt64(Value);
					case ResultValueType.Double:
						return Convert.ToDouble(Value);
					case ResultValueType.Blob:
						// A Bitmap becomes a PNG blob named "Image", and a byte array becomes a
						// blob with empty name and extension. Any other object that is not a
						// ResultBlobValue turns into null through the as cast.
						if (Value is Bitmap)
							return new ResultBlobValue((Bitmap)Value, "Image");
						if (Value is byte[])
							return new ResultBlobValue("", (byte[])Value, "");
						return Value as ResultBlobValue;
					case ResultValueType.Grid:
						// An object that is not a ResultGrid turns into null rather than throwing.
						return Value as ResultGrid;
					default:
						return Value.ToString();
				}
			}
			catch (FormatException)
			{
			}
			catch (InvalidCastException)
			{
			}
			catch (OverflowException)
			{
			}
			return null;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushInt32((int)resultType);
			// The flag comes before the value so the reader knows whether one follows; a null
			// value writes only the type and false.
			Serializer.PushBoolean(value != null);
			if (value == null)
				return;
			// Each cast matches the form ConvertValue stored for this value type, so the switch
			// must stay in step with GetValueType.
			switch (ValueType)
			{
				case ResultValueType.DateTime: Serializer.PushDate((DateTime)value); break;
				case ResultValueType.Int64: Serializer.PushInt64((long)value); break;
				case ResultValueType.Double: Serializer.PushDouble((double)value); break;
				case ResultValueType.Blob: Serializer.PushObject((ResultBlobValue)value); break;
				case ResultValueType.Grid: Serializer.PushObject((ResultGrid)value); break;
				default: Serializer.PushString((string)value); break;
			}
		}

		internal ResultValue(MFSerializer Serializer)
		{
			resultType = (ResultType)Serializer.GetInt32();
			// A false flag returns early and leaves the value null, mirroring the early return in
			// Serialize.
			if (Serializer.GetBoolean() == false)
				return;
			switch (ValueType)
			{
				case ResultValueType.DateTime: value = Serializer.GetDate(); break;
				case ResultValueType.Int64: value = Serializer.GetInt64(); break;
				case ResultValueType.Double: value = Serializer.GetDouble(); break;
				case ResultValueType.Blob: value = Serializer.GetObject<ResultBlobValue>(); break;
				case ResultValueType.Grid: value = Serializer.GetObject<ResultGrid>(); break;
				default: value = Serializer.GetString(); break;
			}
		}
	}
}
