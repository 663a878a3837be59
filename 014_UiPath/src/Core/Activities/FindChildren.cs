using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Find a series of children elements nested within the UiElement / container. Returns the full list of elements.
    /// </summary>
    public class FindChildren : TargetAsyncActivity<IEnumerable<UiElement>>
    {
        /// <summary>
        ///     The filter required to identify child UiElements.
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Filter { get; set; }


        /// <summary>
        /// Passed to FindAll together with the filter to choose how deep the search goes.
        /// </summary>
        [Category("Options")]
        public FindScope Scope { get; set; }


        /// <summary>
        ///     Returns all children that meet the imposed conditions.
        /// </summary>
        [Category("Output")]
        public OutArgument<IEnumerable<UiElement>> Children { get; set; }


        protected override void OutputResult(AsyncCodeActivityContext context, IEnumerable<UiElement> result)
        {
            Children.Set(context, result);
        }

        protected override Task<IEnumerable<UiElement>> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Required; read before the continuation and turned into a Selector that the found
            // element uses to match its children.
            var filter = Filter.Get(context);
            // The result is the collection FindAll returns, passed on unchanged to Children.
            return Target.GetElementAsync(context, cancellationToken).Then(element => (IEnumerable<UiElement>)element.FindAll(Scope, new Selector(filter)));
        }
    }
}
