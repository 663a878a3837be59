/*
 * Contract for registering GET and POST endpoints whose handlers return an InspectionResult,
 * either untyped or carrying a typed result.
 */
using System;

namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public interface IRouteRegistration
    {
        void AddGetRoute(string endpoint, Func<object, bool, InspectionResult> handler, bool alsoAddSimpleMode = true);
        void AddGetRoute<T>(string endpoint, Func<object, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true);

        /// <summary>
        /// POST handlers take an extra string argument besides the object and bool given to GET
        /// handlers; every overload defaults alsoAddSimpleMode to true.
        /// </summary>
        void AddPostRoute(string endpoint, Func<object, string, bool, InspectionResult> handler, bool alsoAddSimpleMode = true);
        void AddPostRoute<T>(string endpoint, Func<object, string, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true);
    }
}
