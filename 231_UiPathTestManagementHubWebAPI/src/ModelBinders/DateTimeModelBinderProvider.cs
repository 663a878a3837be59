using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace UiPath.TestManagementHub.WebAPI
{
    /// <summary>
    /// Binds DateTime values of the route and the query as UTC, the zone that the JSON settings use
    /// for bodies: a value without an offset is taken as UTC, one with an offset is converted.
    /// </summary>
    public class DateTimeModelBinderProvider : IModelBinderProvider
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context) =>
            context.Metadata.UnderlyingOrModelType == typeof(DateTime) ? new UtcDateTimeModelBinder() : null;

        private sealed class UtcDateTimeModelBinder : IModelBinder
        {
            public Task BindModelAsync(ModelBindingContext bindingContext)
            {
                var valueResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
                if (valueResult == ValueProviderResult.None)
                {
                    return Task.CompletedTask;
                }

                bindingContext.ModelState.SetModelValue(bindingContext.ModelName, valueResult);
                var value = valueResult.FirstValue;
                if (string.IsNullOrWhiteSpace(value))
                {
                    // An empty value binds only to a nullable date.
                    if (bindingContext.ModelMetadata.IsReferenceOrNullableType)
                    {
                        bindingContext.Result = ModelBindingResult.Success(null);
                    }

                    return Task.CompletedTask;
                }

                if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date))
                {
                    bindingContext.Result = ModelBindingResult.Success(date);
                }
                else
                {
                    bindingContext.ModelState.TryAddModelError(bindingContext.ModelName, $"The value '{value}' is not a valid date.");
                }

                return Task.CompletedTask;
            }
        }
    }
}
