/*
 * Validates a nested value's own attribute-decorated properties and, when the value is enumerable,
 * each of its items. All errors are gathered into one CompositeValidationResult for the member,
 * and a null value passes.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

/// <summary>
/// Validation attribute using to validate an object
/// </summary>
public class ValidateObjectAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value == null) return ValidationResult.Success;

        var errors = new List<ValidationResult>();

        // The value itself is validated first; for a list this checks the list's own properties
        // before its items.
        var context = new ValidationContext(value, null, null);

        Validator.TryValidateObject(value, context, errors, true);

        // Items are validated one level deep; an item's own nested members are checked only if
        // they also carry this attribute.
        if (value is IEnumerable collection)
            foreach (var item in collection)
            {
                // A null item makes the ValidationContext constructor throw.
                context = new ValidationContext(item, null, null);

                Validator.TryValidateObject(item, context, errors, true);
            }

        if (errors.Count == 0) return ValidationResult.Success;

        // One combined result for the member, holding every inner error from the object and its
        // items.
        var combinedResults = new CompositeValidationResult(
            $"Validation for {validationContext.MemberName} failed!",
            new[] { validationContext.MemberName });

        errors.ForEach(combinedResults.AddResult);

        return combinedResults;
    }
}
