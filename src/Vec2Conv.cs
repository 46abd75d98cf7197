using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Writes a Vector2 as {"x":..,"y":..} and reads it back; the vector's own properties
    /// (normalized, magnitude...) are left out. A null token reads as Vector2.zero.
    /// </summary>
    public class Vec2Conv : JsonConverter<Vector2>
    {
        public override void WriteJson(JsonWriter writer, Vector2 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WriteEndObject();
        }

        public override Vector2 ReadJson(JsonReader reader, Type objectType, Vector2 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return Vector2.zero;
            }

            JObject obj = JObject.Load(reader);
            return new Vector2(obj.Value<float>("x"), obj.Value<float>("y"));
        }
    }
}
