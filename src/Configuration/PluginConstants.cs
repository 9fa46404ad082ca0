/*
 * Holds names shared across the plugin: identifiers, request header names, the base-URI
 * placeholder used in configured URLs, metric label names and default JSON options.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace Agent.Plugins.MetricsFromStaticTargets.Configuration;

public static class PluginConstants
{
    public const string PluginShortName = "metricsFromStaticTargets";
    public const string PluginLongName = "Metrics From Static Targets";

    public const string UserspaceHeader = "X-Ixlevio-Userspace-Id";
    public const string StreamKeyHeader = "X-Ixlevio-Stream-Key";

    /// <summary>
    /// Replaced by Settings.BaseUri in scrape and remote-write URLs, and the trailing slash is part
    /// of the text that is matched.
    /// </summary>
    public const string BaseUriPlaceholder = "$.baseUri/";

    public static class MetricsRequestLabels
    {
        public const string JobLabelName = "job";

        public const string TargetLabelName = "target";
    }

    /// <summary>
    /// Each read builds a new options object, so a caller can change it without affecting others.
    /// The encoder leaves Basic Latin and Cyrillic characters unescaped.
    /// </summary>
    public static JsonSerializerOptions DefaultJsonSerializerOptions
        => new ()
        {
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic),
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };
}
