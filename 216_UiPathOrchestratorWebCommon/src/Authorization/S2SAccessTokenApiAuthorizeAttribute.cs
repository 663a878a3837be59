/*
 * Lists the permissions a service-to-service token must hold on a method or class. The attribute
 * may be repeated and is not inherited. Its static helper builds the permission name with a Read
 * suffix for GET and a Write suffix for any other method.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UiPath.Orchestrator.Web.Common.Authorization;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public sealed class S2SAccessTokenApiAuthorizeAttribute : Attribute, IS2SAuthorizeAttribute
{
    public IEnumerable<string> Permissions { get; }

    public S2SAccessTokenApiAuthorizeAttribute(params string[] permissions)
    {
        Permissions = permissions;
    }

    public static string GetReadOrWritePermission(string permission, HttpMethod method)
    {
        if (method == HttpMethod.Get)
        {
            return $"{permission}.Read";
        }

        return $"{permission}.Write";
    }
}
