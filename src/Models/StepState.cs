/*
 * Marks whether a step is beginning or ending; Begin is zero, the default value.
 */
using System.Text.Json.Serialization;
using Agent.Plugins.MetricsFromStaticTargets.JsonConverters;

namespace Agent.Plugins.MetricsFromStaticTargets.Models;

[JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
public enum StepState
{
    Begin = 0,
    End
}
