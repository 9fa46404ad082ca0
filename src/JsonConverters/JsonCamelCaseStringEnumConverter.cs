/*
 * A converter factory that passes all work to one JsonStringEnumConverter with camelCase naming,
 * reused for every enum type. Enums are read and written as camelCase strings, and the true
 * argument also accepts integer values.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Agent.Plugins.MetricsFromStaticTargets.JsonConverters;

/// <summary>
///     Конвертер camelCase из/в строки для перечислений
/// </summary>
public class JsonCamelCaseStringEnumConverter : JsonConverterFactory
{
    /// <summary>
    ///     Конвертер для camelCase
    /// </summary>
    private readonly JsonStringEnumConverter _jsonConverter
        = new(JsonNamingPolicy.CamelCase, true);

    /// <inheritdoc />
    public override bool CanConvert(Type typeToConvert)
    {
        return this._jsonConverter.CanConvert(typeToConvert);
    }

    /// <inheritdoc />
    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
    {
        return this._jsonConverter.CreateConverter(typeToConvert, options);
    }
}
