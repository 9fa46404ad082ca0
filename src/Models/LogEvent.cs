/*
 * Describes one log entry: the sync id, the local creation time, which step it belongs to, that
 * step's state, a log level, and free-form key/value messages. The three enums are serialized as
 * camel-case strings.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Agent.Plugins.MetricsFromStaticTargets.JsonConverters;
using Microsoft.Extensions.Logging;
        
namespace Agent.Plugins.MetricsFromStaticTargets.Models;

[LogEventJsonConverter]
public class LogEvent
{
    public Guid SyncUuid { get; set; }

    /// <summary>
    /// Set to local time when the instance is constructed and cannot be changed from outside.
    /// </summary>
    public DateTime Time { get; private set; } = DateTime.Now;

    [JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
    public StepName StepName { get; set; }

    [JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
    public StepState StepState { get; set; }

    [JsonConverter(typeof(JsonCamelCaseStringEnumConverter))]
    public LogLevel LogLevel { get; set; }

    /// <summary>
    /// Steps add entries such as "target" or counts here after creating the event.
    /// </summary>
    public Dictionary<string, object> Messages { get; set; } = new();
}
