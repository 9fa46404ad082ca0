using System.ComponentModel.DataAnnotations;

using Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Конфигурация BasicAuth
/// </summary>
public class BasicAuthConfig
{
    /// <summary>
    ///     Имя пользователя
    /// </summary>
    [Required]
    public string UserName { get; set; }

    /// <summary>
    ///     Пароль доступа
    /// </summary>
    [RequireIfEmpty(nameof(PasswordFile))]
    public string Password { get; set; }

    /// <summary>
    ///     Путь до файла с паролем доступа
    /// </summary>
    [RequireIfEmpty(nameof(Password))]
    public string PasswordFile { get; set; }
}
