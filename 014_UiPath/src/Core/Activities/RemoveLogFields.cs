/*
 * Removes named entries from the LogFields dictionary kept in the workflow's property extension.
 * CacheMetadata binds each Fields argument to a runtime argument so it can be evaluated. Execute
 * evaluates each name and removes that entry, ignoring failures.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    public class RemoveLogFields : CodeActivity
    {
        [Category("Input")]
        [Browsable(true)]
        public List<InArgument<string>> Fields { get; set; }

        public RemoveLogFields()
        {
            Fields = new List<InArgument<string>>();
        }
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
                
            // The counter is pre-incremented, so the names start at __LogField2, then __LogField3,
            // and so on.
            var count = 1;
            foreach (var item in Fields)
            {
                // The Argument name is made as this way because the default LogFields that must be loaded 
                // from the current activity must have a certain order.
                var arg = new RuntimeArgument($"__LogField{++count}", typeof(string), ArgumentDirection.In);
                metadata.Bind(item, arg);
                metadata.AddArgument(arg);
            }
        }
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var properties = context.GetExtension<Dictionary<string, object>>();
                if (properties != null && properties.ContainsKey("LogFields"))
                {
                    var logFields = properties["LogFields"] as Dictionary<string, object>;
                    if (logFields == null)
                        logFields = new Dictionary<string, object>();

                    foreach (var item in Fields)
                    {
                        try
                        {
                            // A field whose value is null, or whose evaluation throws, is skipped
                            // silently and the remaining fields are still removed.
                            logFields.Remove(item.Get(context));
                        }
                        catch {  }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure, such as an unreadable extension, is traced instead of thrown,
                // so Execute does not fault the workflow.
                Trace.TraceError("Error removing log fields. Exception: {0}", ex.ToString());
            }
        }
    }
}
