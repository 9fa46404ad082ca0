/*
 * Writes a LogEvent as one flat JSON object. The fixed fields come first, with camelCase names and
 * enum values, and then every top-level entry of Messages is merged in at the same level. Reading
 * is not supported and throws. The attribute lets a class choose this converter by declaration.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

using Agent.Plugins.MetricsFromStaticTargets.Models;

namespace Agent.Plugins.MetricsFromStaticTargets.JsonConverters;

/// <summary>
///     Преобразователь объекта Log.Event
/// </summary>
public class LogEventJsonConverter : JsonConverter<LogEvent>
{
    public override LogEvent Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        throw new NotImplementedException("Deserialization for the LogEvent class is not implemented.");
    }

    public override void Write(
        Utf8JsonWriter writer,
        LogEvent value,
        JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString(
            JsonNamingPolicy.CamelCase.ConvertName(nameof(value.Time)),
            value.Time
        );
        writer.WriteString(
            JsonNamingPolicy.CamelCase.ConvertName(nameof(value.SyncUuid)),
            value.SyncUuid
        );
        // Enum names are camelCased too, e.g. a StepName of GetMetrics is written as "getMetrics".
        writer.WriteString(
            JsonNamingPolicy.CamelCase.ConvertName(nameof(value.LogLevel)),
            JsonNamingPolicy.CamelCase.ConvertName(Enum.GetName(value.LogLevel))
        );
        writer.WriteString(
            JsonNamingPolicy.CamelCase.ConvertName(nameof(value.StepName)),
            JsonNamingPolicy.CamelCase.ConvertName(Enum.GetName(value.StepName))
        );
        writer.WriteString(
            JsonNamingPolicy.CamelCase.ConvertName(nameof(value.StepState)),
            JsonNamingPolicy.CamelCase.ConvertName(Enum.GetName(value.StepState))
        );

        // Messages is serialized with the caller's options, parsed back, and its top-level
        // properties copied in. It must serialize to a JSON object, since EnumerateObject throws
        // on other kinds. A key equal to a fixed field name appears twice in the output.
        using var messagesJson = JsonDocument.Parse(JsonSerializer.Serialize(value.Messages, options));

        foreach (var property in messagesJson.RootElement.EnumerateObject())
        {
            property.WriteTo(writer);
        }

        writer.WriteEndObject();
    }
}

/// <summary>
///     Преобразователь объекта Log.Event
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class LogEventJsonConverterAttribute : JsonConverterAttribute
{
    public LogEventJsonConverterAttribute() : base(typeof(LogEventJsonConverter))
    {
    }
}
