using Newtonsoft.Json;

namespace PELRAFEN.Services
{
    /// <summary>
    /// Reads a Guid from its text; empty or unreadable text gives Guid.Empty instead of failing.
    /// </summary>
    public class GuidValueConverter : JsonConverter<Guid>
    {
        public override Guid ReadJson(JsonReader reader, Type objectType, Guid existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return Guid.TryParse(reader.Value?.ToString(), out var guid) ? guid : Guid.Empty;
        }

        public override void WriteJson(JsonWriter writer, Guid value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
