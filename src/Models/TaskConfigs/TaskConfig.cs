using System.ComponentModel.DataAnnotations;

using Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Конфигурация таски
/// </summary>
public class TaskConfig
{
    /// <summary>
    ///     Уникальный ключ потока
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    public string StreamKey { get; set; } = string.Empty;

    /// <summary>
    ///     Идентификатор юзерспейса
    /// </summary>
    [Range(1, long.MaxValue)]
    public long UserspaceId { get; set; }

    /// <summary>
    ///     Идентификатор потока
    /// </summary>
    [Range(1, long.MaxValue)]
    public long StreamId { get; set; }

    /// <summary>
    ///     Уровень логгирования из Sync в Wardly
    /// </summary>
    public LogLevel SyncLogLevel { get; set; } = LogLevel.Error;

    /// <summary>
    ///     Конфигурация отправки метрик
    /// </summary>
    [ValidateObject]
    public RemoteWriteConfig RemoteWrite { get; set; } = new();

    /// <summary>
    ///     Конфигурации получения и отправки метрик
    /// </summary>
    [Required]
    [ValidateObject]
    public List<ScrapeConfig> ScrapeConfigs { get; set; } = new();

    /// <summary>
    ///     Токен отмены операций
    /// </summary>
    public CancellationToken CancellationToken { get; set; } = CancellationToken.None;

    /// <summary>
    ///     Идентификатор запуска синхронизации
    /// </summary>
    public Guid SyncUuid { get; set; } = Guid.Empty;
}
