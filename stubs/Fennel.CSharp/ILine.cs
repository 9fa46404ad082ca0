// Stand-in for the Prometheus exposition-format parser: written from this plug-in's calls, not the library's.
namespace Fennel.CSharp;

/// <summary>
/// One parsed line of Prometheus exposition text.
/// </summary>
public interface ILine
{
    /// <summary>
    /// True for a sample line, false for a blank line or a comment.
    /// </summary>
    bool IsMetric { get; }
}
