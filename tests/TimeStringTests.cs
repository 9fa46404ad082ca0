/*
 * Checks the ToSeconds extension on time strings with ms, s and m units, its independence from the
 * current culture and its rejection of other units. Also checks the validation messages
 * RemoteWriteConfig reports for a zero time and an unparsable one.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Agent.Plugins.MetricsFromStaticTargets.Extensions;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Time strings such as "30ms", "10s" and "2m".
/// </summary>
public class TimeStringTests
{
    /// <summary>
    /// "30ms" is 0.03 s and "2m" is 120 s; results are compared to six decimal places.
    /// </summary>
    [Theory]
    [InlineData("30ms", 0.03)]
    [InlineData("10s", 10)]
    [InlineData("2m", 120)]
    public void ToSeconds_ReadsTheUnit(string value, double seconds) => Assert.Equal(seconds, value.ToSeconds(), 6);

    [Fact]
    public void ToSeconds_ReadsADecimalPointInAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // German uses a comma as the decimal separator, so a culture-bound parse would misread
        // "0.5"; the finally block restores the culture for later tests.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            Assert.Equal(0.5, "0.5s".ToSeconds());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ToSeconds_RejectsAnotherUnit() => Assert.Throws<NotSupportedException>(() => "10h".ToSeconds());

    [Fact]
    public void TimeString_ReportsZeroAndUnparsableValues()
    {
        // "0s" parses to zero, and "xs" has no number before its unit.
        var config = new RemoteWriteConfig { RemoteTimeout = "0s", MaxBackoff = "xs" };
        var results = new List<ValidationResult>();

        // The final true validates all properties, so both errors are reported in property order.
        Validator.TryValidateObject(config, new ValidationContext(config), results, true);

        Assert.Equal(new[]
        {
            "Property RemoteTimeout must be greater than zero.",
            "Property MaxBackoff cannot be converted to a time period."
        }, results.Select(result => result.ErrorMessage));
    }
}
