using System.ComponentModel.DataAnnotations;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Таргет для таски
/// </summary>
public class StaticTargetConfig
{
    /// <summary>
    ///     Цели с которых необходимо получать метрики
    /// </summary>
    [Required]
    public List<string> Targets { get; set; } = new();

    /// <summary>
    ///     Метки, для метрик, возвращаемых таргетом
    /// </summary>
    public Dictionary<string, string> Labels { get; set; } = new();
}
