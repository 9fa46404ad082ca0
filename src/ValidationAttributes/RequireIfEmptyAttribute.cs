/*
 * Makes a property valid only if it or a named sibling property has a non-empty string form.
 * Placing the attribute on both properties of a pair means at least one of them must be filled.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

public class RequireIfEmptyAttribute : ValidationAttribute
{
    private readonly string _emptyPropertyName;

    public RequireIfEmptyAttribute(string emptyPropertyName)
        : base($"The {{0}} property requires a value if {emptyPropertyName} is empty.") =>
        _emptyPropertyName = emptyPropertyName;

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Looked up by name on the runtime type. A misspelled name throws at validation time
        // instead of producing a validation result.
        var emptyPropertyInfo = validationContext.ObjectType.GetProperty(_emptyPropertyName);

        if (emptyPropertyInfo == null)
            throw new ArgumentException($"Property with the {_emptyPropertyName} name not found");

        var emptyPropertyValue = emptyPropertyInfo.GetValue(validationContext.ObjectInstance);

        // Emptiness is judged by ToString. For example, Credentials "" and CredentialsFile null
        // are both empty, so each member gets its own error; a value on either one clears both.
        if ((emptyPropertyValue == null || string.IsNullOrEmpty(emptyPropertyValue.ToString()))
            && (value == null || string.IsNullOrEmpty(value.ToString())))
        {
            return new ValidationResult(ErrorMessage, new[] { validationContext.MemberName });
        }

        return ValidationResult.Success;
    }
}
