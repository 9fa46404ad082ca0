namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Топологическая проекция для запуска процессоров метрик
/// </summary>
public class TaskConfigFlatProjection
{
    /// <summary>
    /// Цель
    /// </summary>
    public string Target { get; set; }

    /// <summary>
    /// Конфигурация статической цели
    /// </summary>
    public StaticTargetConfig StaticConfig { get; set; }

    /// <summary>
    /// Конфигурация получения метрик
    /// </summary>
    public ScrapeConfig ScrapeConfig { get; set; }

    /// <summary>
    /// Конфигурация задачи
    /// </summary>
    public TaskConfig TaskConfig { get; set; }
}
