using System.Globalization;

namespace Agent.Plugins.MetricsFromStaticTargets.Extensions;

/// <summary>
///     Сервис - расширение для работы с форматом строки с временем
/// </summary>
public static class TimeStringExtension
{
    /// <summary>
    ///     Преобразовать в секунды
    /// </summary>
    /// <param name="value">Строка с временным интервалом</param>
    /// <returns>Интервал в секундах</returns>
    /// <exception cref="NotSupportedException">Неподдерживаемый формат</exception>
    public static double ToSeconds(this string value)
    {
        // "ms" must be checked before "s", because "30ms" also ends with "s". Example: "30ms"
        // gives 0.03 and "2m" gives 120. Numbers are read with the invariant culture ("0.5s"), and
        // any other suffix throws NotSupportedException.
        if (value.EndsWith("ms"))
        {
            return double.Parse(value[..^2], CultureInfo.InvariantCulture) / 1000;
        }

        if (value.EndsWith("s"))
        {
            return double.Parse(value[..^1], CultureInfo.InvariantCulture);
        }

        if (value.EndsWith("m"))
        {
            return double.Parse(value[..^1], CultureInfo.InvariantCulture) * 60;
        }

        throw new NotSupportedException();
    }
}
