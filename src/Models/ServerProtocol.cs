/*
 * Lists the two server protocols, which JSON reads and writes through a camel-case string enum
 * converter.
 */
using System.Text.Json.Serialization;
using Agent.Plugins.MetricsFromStaticTargets.JsonConverters;

namespace Agent.Plugins.MetricsFromStaticTargets.Models;

[JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
public enum ServerProtocol
{
    Http,
    Https
}
