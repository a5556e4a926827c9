using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DiffTool
{
    public class InferredTypesConverter : JsonConverter<object>
    {
        /// <summary>
        /// Read is an InferredTypesConverter function which infers the type of a JsonElement. If the Token
        /// type is a number then the type is int32 if possible, or as a double. If the token type is a string,
        /// then the value is returned as a string. If the token type is anything else, then a clone of the JSON
        /// document root element value is returned. The infered types conversion process is the inverse of
        /// the conversion process used to create those JSON elements in the first place.
        /// </summary>
        /// <param name="reader">The JSON reader.</param>
        /// <param name="typeToConvert">Type of the value to convert.</param>
        /// <param name="options">The serializer options.</param>
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // This is the reverse of serializing DefaultValue: whole numbers that fit in an int
            // become int, and others become double. A double with no fraction, written as
            // 2.000000000000000, still reads back as int 2, so DimensionVariable.Equals sees a
            // different type.
            switch (reader.TokenType)
            {
                case JsonTokenType.Number:
                    if (reader.TryGetInt32(out int i)) return i;
                    return reader.GetDouble();
                case JsonTokenType.String:
                    return reader.GetString();
                default:
                    // Arrays, objects, booleans and null are kept as a cloned JsonElement, so the
                    // value stays valid after the reader's document is released.
                    return JsonDocument.ParseValue(ref reader).RootElement.Clone();
            }
        }

        /// <summary>
        /// Write serializes the value using its runtime type. It is invoked by the json serializer when calling
        /// Serialize on a JsonSerializerContext object.
        /// </summary>
        /// <param name="writer">The JSON writer.</param>
        /// <param name="objectToWrite">The value to convert to a JSON token.</param>
        /// <param name="options">The serializer options.</param>
        public override void Write(Utf8JsonWriter writer, object objectToWrite, JsonSerializerOptions options)
        {
            // The runtime type is used to serialize, so a double goes through the registered
            // DoubleConverter. A null value would throw at GetType.
            JsonSerializer.Serialize(writer, objectToWrite, objectToWrite.GetType(), options);
        }
    }
}
