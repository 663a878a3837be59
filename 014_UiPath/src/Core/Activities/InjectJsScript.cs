using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.ComponentModel;

using System.Threading;
using System.Threading.Tasks;

using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Evaluate and execute JavaScript code within the scope of the UiElement.
    /// </summary>
    public class InjectJsScript : TargetAsyncActivity<string>
    {
        /// <summary>
        ///     The script code written in JavaScript.
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> ScriptCode { get; set; }


        /// <summary>
        ///     A string for passing parameters to the JavaScript code.
        /// </summary>
        [Category("Input")]
        public InArgument<string> InputParameter { get; set; }


        /// <summary>
        ///     The return value of the JavaScript code. Can be input in another JavaScript code.
        /// </summary>
        [Category("Output")]
        public OutArgument ScriptOutput { get; set; }

        /// <summary>
        /// ScriptOutput is an untyped OutArgument, so it has to be registered explicitly under its
        /// property name.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.CacheOutArgument(ScriptOutput, "ScriptOutput");
        }

        protected override void OutputResult(AsyncCodeActivityContext context, string result)
        {
            // Writes the script's string result through the untyped output argument.
            context.SetOutArgument(ScriptOutput, result);
        }

        protected override Task<string> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // A missing input parameter is passed to the script as an empty string.
            var input = InputParameter.Get(context) ?? string.Empty;
            var scriptCode = ScriptCode.Get(context);
            // The script runs in the found element; its return string becomes the activity result.
            return Target.GetElementAsync(context, cancellationToken).Then(element => element.InjectAndRunJS(scriptCode, input));
        }
    }
}
