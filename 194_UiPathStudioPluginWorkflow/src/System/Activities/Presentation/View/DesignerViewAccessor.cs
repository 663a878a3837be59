/*
 * Exposes the non-public DesignerView.MakeRootDesigner(ModelItem, bool) as an extension method,
 * finding it once through reflection and invoking it on each call.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Reflection;

namespace System.Activities.Presentation.View
{
    internal static class DesignerViewAccessor
    {
        /// <summary>
        /// Lazy defers the lookup, and any not-found exception, to the first call, and later calls
        /// reuse the cached result.
        /// </summary>
        private static readonly Lazy<MethodInfo> LazyMakeRootDesigner = new Lazy<MethodInfo>(GetInternalMakeRootDesigner);

        internal static MethodInfo GetInternalMakeRootDesigner()
        {
            var parameterTypes = new[] { typeof(ModelItem), typeof(bool) };
            string methodName = "MakeRootDesigner";
            var bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The exact parameter list selects the (ModelItem, bool) overload, and a null result
            // becomes an InvalidOperationException.
            return typeof(DesignerView).GetMethod(
                       methodName,
                       bindingFlags,
                       null,
                       parameterTypes,
                       null)
                   ?? throw new InvalidOperationException($"Method {methodName} not found");
        }

        public static void MakeRootDesigner(this DesignerView designerView, ModelItem modelItem, bool setAsSelection)
        {
            // Exceptions thrown by the target method arrive wrapped in TargetInvocationException.
            LazyMakeRootDesigner.Value.Invoke(designerView, new object[] { modelItem, setAsSelection });
        }
    }
}
