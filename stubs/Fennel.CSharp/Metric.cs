// Stand-in for the Prometheus exposition-format parser: written from this plug-in's calls, not the library's.
namespace Fennel.CSharp;

/// <summary>
/// A sample line: name, labels in the line's order, value and optional timestamp.
/// </summary>
public class Metric : ILine
{
    public bool IsMetric => true;

    public string MetricName { get; init; }

    public IReadOnlyList<KeyValuePair<string, string>> Labels { get; init; }

    public double? MetricValue { get; init; }

    public DateTimeOffset? Timestamp { get; init; }
}
