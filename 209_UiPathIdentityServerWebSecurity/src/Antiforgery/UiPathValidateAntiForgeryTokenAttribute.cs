using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    /// <summary>
    /// Applies the validation filter to a controller or action. The filter instance itself comes
    /// from dependency injection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class UiPathValidateAntiForgeryTokenAttribute : Attribute, IFilterFactory, IOrderedFilter
    {
        /// <inheritdoc/>
        public bool IsReusable => true;

        /// <summary>
        /// Gets the order value for determining the order of execution of filters. Filters execute in
        /// ascending numeric value of the <see cref="Order"/> property.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Filters are executed in an ordering determined by an ascending sort of the <see cref="IOrderedFilter.Order"/>
        /// property.
        /// </para>
        /// <para>
        /// The default ordering of filters of different <see cref="FilterScope"/> is:
        ///   <list type="number">
        ///     <item><description><see cref="FilterScope.Global"/> (lowest priority)</description></item>
        ///     <item><description><see cref="FilterScope.Controller"/></description></item>
        ///     <item><description><see cref="FilterScope.Action"/> (highest priority)</description></item>
        ///   </list>
        /// </para>
        /// <para>
        /// Setting the order value is a way to create custom ordering of filter execution. For example:
        /// a <c>TAttribute : ActionFilterAttribute, IOrderedFilter { public int Order { get; set; } }</c> attribute
        /// that specifies an <c>Order</c> value of <c>10</c> will run its <see cref="IActionFilter.OnActionExecuting"/> method
        /// before the <c>OnActionExecuting</c> of an <c> XAttribute : ActionFilterAttribute</c>
        /// that specifies an <c>Order</c> value of <c>20</c>, even if the <c>TAttribute</c> is defined on an action and the
        /// <c>XAttribute</c> is defined on the controller that contains the action method.
        /// </para>
        /// <para>
        /// Filter instances are chained together per each stage in the filter pipeline. First all authorization filters are
        /// ordered and chained together. Then after authorization filters have executed, the resource filters are
        /// ordered and chained together and so on. Even if there are filters defined at multiple levels (for example
        /// one authorization filter on the controller and the other on the action method) then both of them are chained
        /// together - first the one defined at the controller level and then the one defined at the action level
        /// (since usually controller filters wrap (execute before and after) action filters).
        /// For example consider the following setup,: there are three action filters, one defined globally, another one
        /// on the controller, and a third defined on the action method. First, all of these will be chained together at the
        /// same stage in the pipeline. Then inside of each filter, the next one is invoked when the filter invokes the
        /// <c>next()</c> delegate passed to the filter. The last filter in the chain is invoked after all other
        /// action filters in the pipeline have invoked <c>next()</c> and so on. After the action method has executed,
        /// the filters will execute in "reverse" order with the action method one being the first.
        /// </para>
        /// </remarks>
        public int Order { get; set; } = 1000;

        /// <summary>
        /// This fails when AddUiPathAntiForgery has not registered the filter.
        /// </summary>
        public IFilterMetadata CreateInstance(IServiceProvider serviceProvider)
        {
            return serviceProvider.GetRequiredService<UiPathValidateAntiforgeryTokenAuthorizationFilter>();
        }
    }
}
