// Stand-in for the Prometheus exposition-format parser: written from this plug-in's calls, not the library's.
using System.Globalization;
using System.Text;

namespace Fennel.CSharp;

/// <summary>
/// Parses lines of the Prometheus text exposition format.
/// </summary>
public static class Prometheus
{
    private static readonly ILine NotMetric = new NotMetricLine();

    /// <summary>
    /// Parses <c>name{label="value",...} value [timestamp]</c>; blank lines and comments (HELP and
    /// TYPE included) are not metrics, and any other line throws <see cref="FormatException"/>.
    /// </summary>
    public static ILine ParseLine(string line)
    {
        var text = line.Trim();

        if (text.Length == 0 || text[0] == '#')
            return NotMetric;

        var position = 0;
        var name = ReadName(text, ref position);
        var labels = new List<KeyValuePair<string, string>>();

        if (position < text.Length && text[position] == '{')
        {
            position++;
            SkipSpaces(text, ref position);

            if (position < text.Length && text[position] != '}')
            {
                do
                {
                    SkipSpaces(text, ref position);
                    var labelName = ReadName(text, ref position);
                    SkipSpaces(text, ref position);
                    Expect(text, ref position, '=');
                    SkipSpaces(text, ref position);
                    labels.Add(new KeyValuePair<string, string>(labelName, ReadQuoted(text, ref position)));
                    SkipSpaces(text, ref position);
                }
                while (TryRead(text, ref position, ','));
            }

            Expect(text, ref position, '}');
        }

        if (position < text.Length && !char.IsWhiteSpace(text[position]))
            throw new FormatException($"Unexpected '{text[position]}' at {position} in: {text}");

        var parts = text[position..].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length is < 1 or > 2)
            throw new FormatException($"A value and an optional timestamp are expected in: {text}");

        return new Metric
        {
            MetricName = name,
            Labels = labels,
            MetricValue = ParseValue(parts[0]),
            Timestamp = parts.Length == 2
                ? DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(parts[1], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture))
                : null
        };
    }

    private static double ParseValue(string value) => value switch
    {
        "+Inf" or "Inf" => double.PositiveInfinity,
        "-Inf" => double.NegativeInfinity,
        "NaN" => double.NaN,
        _ => double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)
    };

    private static string ReadName(string text, ref int position)
    {
        var start = position;

        while (position < text.Length
               && (char.IsAsciiLetter(text[position]) || text[position] is '_' or ':'
                   || (position > start && char.IsAsciiDigit(text[position]))))
            position++;

        if (position == start)
            throw new FormatException($"A name is expected at {position} in: {text}");

        return text[start..position];
    }

    private static string ReadQuoted(string text, ref int position)
    {
        Expect(text, ref position, '"');
        var value = new StringBuilder();

        while (position < text.Length && text[position] != '"')
        {
            if (text[position] == '\\' && position + 1 < text.Length)
            {
                position++;
                value.Append(text[position] switch
                {
                    '\\' => '\\',
                    '"' => '"',
                    'n' => '\n',
                    var other => throw new FormatException($"Unknown escape '\\{other}' in: {text}")
                });
            }
            else
            {
                value.Append(text[position]);
            }

            position++;
        }

        Expect(text, ref position, '"');
        return value.ToString();
    }

    private static void SkipSpaces(string text, ref int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
    }

    private static bool TryRead(string text, ref int position, char expected)
    {
        if (position >= text.Length || text[position] != expected)
            return false;

        position++;
        return true;
    }

    private static void Expect(string text, ref int position, char expected)
    {
        if (!TryRead(text, ref position, expected))
            throw new FormatException($"'{expected}' is expected at {position} in: {text}");
    }

    /// <summary>
    /// A blank line or a comment.
    /// </summary>
    private sealed class NotMetricLine : ILine
    {
        public bool IsMetric => false;
    }
}
