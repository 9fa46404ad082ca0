/*
 * Names the task stages from validation through getting, processing and sending metrics; Task is
 * zero and each later member counts up by one.
 */
using System.Text.Json.Serialization;
using Agent.Plugins.MetricsFromStaticTargets.JsonConverters;

namespace Agent.Plugins.MetricsFromStaticTargets.Models;

[JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
public enum StepName
{
    Task = 0,
    ValidateParameters,
    MetricsCycle,
    GetMetrics,
    ProcessMetrics,
    SendMetrics
}
