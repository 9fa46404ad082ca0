/*
 * The exception steps throw after they have logged their own failure; it carries the name of the
 * step that failed.
 */
using System;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

namespace Agent.Plugins.MetricsFromStaticTargets;

public class StepFailedException : Exception
{
    public StepName StepName { get; }

    public StepFailedException(StepName stepName) => StepName = stepName;
}
