/*
 * Accepts only a string whose ToSeconds conversion is greater than zero.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Agent.Plugins.MetricsFromStaticTargets.Extensions;

namespace Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

public class TimeStringAttribute : ValidationAttribute
{
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // A non-string value, null included, throws instead of returning a result. Inside
        // ConfigValidator that becomes an exception event rather than a validation error.
        if(value is not string timeString)
            throw new ArgumentException($"Property {validationContext.DisplayName} is not string.");

        try
        {
            // Zero or a negative period fails with "greater than zero".
            if(timeString.ToSeconds() > 0)
                return ValidationResult.Success;

            return new ValidationResult($"Property {validationContext.DisplayName} must be greater than zero.",
                new[] { validationContext.MemberName });
        }
        catch
        {
            return new ValidationResult($"Property {validationContext.DisplayName} cannot be converted to a time period.",
                new[] { validationContext.MemberName });
        }
    }
}
