/*
 * Acts as an MVC action filter that, when the KmsUserTokenPartitionCheck flag is on, rejects
 * tokens whose sub_type claim is not user, service.internal or service.external. The partition
 * comes from the partitionGlobalId argument, or from the DEK found for the kmsKeyId argument. User
 * and external-service tokens must carry a matching prt_id claim, while internal-service tokens
 * skip that match.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Kms.Infrastructure;
using UiPath.KMS.Services;

namespace UiPath.KMS.Controllers;

public class ValidatePartitionAttribute : ActionFilterAttribute
{
    private readonly bool _useKmsKeyIdForPartitionLookup;

    public ValidatePartitionAttribute(bool useKmsKeyIdForPartitionLookup = false)
    {
        _useKmsKeyIdForPartitionLookup = useKmsKeyIdForPartitionLookup;
    }

    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var kmsFeatureFlags = context.HttpContext.RequestServices.GetService<IOptionsSnapshot<KmsFeatureFlags>>();
        // With the flag off, no claim is checked and the action runs directly.
        if (!kmsFeatureFlags.Value.KmsUserTokenPartitionCheck)
        {
            await next();
            return;
        }

        var subType = context.HttpContext.User?.Claims?.FirstOrDefault(c => c.Type == "sub_type");
        // && binds tighter than ||, so this reads as missing, or none of the three accepted
        // values.
        if (subType == null || subType.Value != "user" &&
            subType.Value != "service.internal" &&
            subType.Value != "service.external")
        {
            throw new HttpResponseException(401, "Invalid token");
        }

        Guid partitionId;
        if (_useKmsKeyIdForPartitionLookup)
        {
            var kmsKeyId = (Guid)context.ActionArguments["kmsKeyId"];
            var kmsDek = await context.HttpContext.RequestServices
                .GetService<IKmsDekService>()
                .GetKmsDekByKmsKeyIdAsync(kmsKeyId);
            // An unknown key id ends with 404 before any partition claim is compared.
            partitionId = kmsDek?.PartitionId ?? throw new HttpResponseException(404, "Invalid key Id");
        }
        else
        {
            partitionId = (Guid)context.ActionArguments["partitionGlobalId"];
        }

        if (subType.Value == "user" || subType.Value == "service.external")
        {
            var prtId = context.HttpContext.User?.Claims?.FirstOrDefault(c => c.Type == "prt_id");
            // Guid.ToString() yields lowercase hex, so an uppercase prt_id still matches.
            if (prtId == null || !string.Equals(prtId.Value, partitionId.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpResponseException(401, "Invalid user token");
            }
        }

        await next();
    }
}
