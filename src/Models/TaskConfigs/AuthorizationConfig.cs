/*
 * Authorization settings in which at least one of Credentials or CredentialsFile must be
 * non-empty, through the paired RequireIfEmpty checks. Type is required and defaults to "Bearer".
 */
using System.ComponentModel.DataAnnotations;
using Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

public class AuthorizationConfig
{
    [RequireIfEmpty(nameof(CredentialsFile))]
    public string Credentials { get; set; }

    [RequireIfEmpty(nameof(Credentials))]
    public string CredentialsFile { get; set; }

    [Required]
    public string Type { get; set; } = "Bearer";
}
