using System.ComponentModel.DataAnnotations;

using Agent.Plugins.MetricsFromStaticTargets.Extensions;
using Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Конфигурация отправки метрик
/// </summary>
public class RemoteWriteConfig
{
    /// <summary>
    ///     URL метода отправки метрик
    /// </summary>
    [Required]
    public string Url { get; set; } = "$.baseUri/api/public/mcs/v1/metrics-collector/prometheus/remote-write";

    /// <summary>
    ///     Таймаут отправки метрик
    /// </summary>
    [TimeString]
    public string RemoteTimeout { get; set; } = "30s";

    /// <summary>
    ///     Таймаут отправки метрик, сек
    /// </summary>
    public double RemoteTimeoutSec => RemoteTimeout.ToSeconds();

    /// <summary>
    ///     Минимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    [TimeString]
    public string MinBackoff { get; set; } = "30ms";

    /// <summary>
    ///     Минимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    public double MinBackoffSec => MinBackoff.ToSeconds();

    /// <summary>
    ///     Максимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    [TimeString]
    public string MaxBackoff { get; set; } = "5s";

    /// <summary>
    ///     Максимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    public double MaxBackoffSec => MaxBackoff.ToSeconds();

    /// <summary>
    ///     Максимальное количество метрик для единоразовой отправки
    /// </summary>
    [Range(1, int.MaxValue)]
    public int MaxSamplesPerSend { get; set; } = 2000;
}
