/*
 * A validation result that carries nested results, so ValidateObjectAttribute can report every
 * inner error of a member under one entry. The nested results are kept only in Results; callers
 * that read only ErrorMessage and MemberNames see just the outer message.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

/// <summary>
/// An extension of ValidationResult that supports addition of multiple validation results
/// </summary>
public class CompositeValidationResult : ValidationResult
{
    private readonly List<ValidationResult> _results = new();

    public IEnumerable<ValidationResult> Results => _results;

    public CompositeValidationResult(string errorMessage)
        : base(errorMessage)
    {
    }

    public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames)
        : base(errorMessage, memberNames)
    {
    }

    /// <summary>
    /// Copy constructor, reachable only from derived types.
    /// </summary>
    protected CompositeValidationResult(ValidationResult validationResult)
        : base(validationResult)
    {
    }

    public void AddResult(ValidationResult validationResult)
    {
        _results.Add(validationResult);
    }
}
