/*
 * Reads a named OData action parameter and converts it. A missing parameter throws
 * BadRequestException with ParameterMissing, and a wrong or unusable value throws it with
 * ParameterInvalid. GetValue unboxes value types, and GetReference casts to reference types and
 * validates the result.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.OData.Formatter;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Web.Common.Extensions
{
    public static class ODataActionParametersExtensions
    {
        public static T GetValue<T>(this ODataActionParameters parameters, string name)
            where T : struct
        {
            if (!(parameters.TryGetValue(name, out var result)))
            {
                throw new BadRequestException(ErrorCode.ValueTypeMissing, LocalizableMessage.Create("ParameterMissing", name));
            }

            try
            {
                // Unboxing needs the exact boxed type, so a boxed int read as long fails. A null
                // value fails too, and both become ParameterInvalid.
                return (T)result;
            }
            catch
            {
                throw new BadRequestException(ErrorCode.ValueTypeTargetInvalid, LocalizableMessage.Create("ParameterInvalid", name));
            }
        }

        public static T GetReference<T>(this ODataActionParameters parameters, string name, bool throwIfNull = true)
            where T : class
        {
            if (!(parameters.TryGetValue(name, out var parameter)))
            {
                throw new BadRequestException(ErrorCode.ValueTypeMissing, LocalizableMessage.Create("ParameterMissing", name));
            }

            // The as cast gives null both for a null value and for a value of another type.
            T result = parameter as T;
            if (result == null)
            {
                if (throwIfNull)
                {
                    throw new BadRequestException(ErrorCode.ValueTypeTargetInvalid, LocalizableMessage.Create("ParameterInvalid", name));
                }

                // When throwIfNull is false, such a value comes back as null without validation.
                return result;
            }

            ValidationContext context = new ValidationContext(result, null, null);
            // Checks all data-annotation attributes on the object. A failure throws
            // ValidationException, not BadRequestException.
            Validator.ValidateObject(result, context, true);
            return result;
        }
    }
}
