using System;
using System.Buffers;
using System.Buffers.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class DoubleConverter : JsonConverter<double>
    {
        /// <summary>
        /// Read converts and returns the JSON token value, it is invoked by the json serializer when calling
        /// Deserialize on a JsonSerializerContext object.
        /// </summary>
        /// <param name="Reader">The current Utf8JsonReader.</param>
        /// <param name="TypeToConvert">Type of the value to convert.</param>
        /// <param name="Options">The serializer options.</param>
        public override double Read(ref Utf8JsonReader Reader, Type TypeToConvert, JsonSerializerOptions Options)
        {
            return Reader.GetDouble();
        }

        /// <summary>
        /// number of decimal digits to use when rounding doubles and serializing them to json.
        /// </summary>
        public static int Digits = 15;

        /// <summary>
        /// Write converts and writes the value, it is invoked by the json serializer when calling
        /// Serialize on a JsonSerializerContext object.
        /// </summary>
        /// <param name="Writer">The JSON writer.</param>
        /// <param name="Value">The value to convert to a JSON token.</param>
        /// <param name="Options">The serializer options.</param>
        public override void Write(Utf8JsonWriter Writer, double Value, JsonSerializerOptions Options)
        {
            // Fixed-point output is a sign, the integer digits (309 at most for a double), a point,
            // then Digits decimals, so the buffer fits any finite value.
            Span<byte> Buffer = stackalloc byte[Digits + 311];
            // The TryFormat result is not checked. If formatting fails, BytesWritten is 0 and an
            // empty raw value is written, which Utf8JsonWriter rejects.
            Utf8Formatter.TryFormat(Value, Buffer, out int BytesWritten, StandardFormat.Parse($"F{Digits}"));
            ReadOnlySpan<byte> Slice = Buffer[..BytesWritten];
            // Writing raw bytes keeps the fixed "F15" form, for example 0.5 becomes
            // 0.500000000000000, instead of the serializer's shortest round-trip form.
            Writer.WriteRawValue(Slice);
        }
    }
}
