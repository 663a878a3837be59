/*
 * Copies the values of this activity's dynamic input arguments into a "LogFields" dictionary held
 * by a workflow extension of type Dictionary<string, object>. CacheMetadata registers each entry
 * of Fields as an In runtime argument named after its key, and that binding is what lets Execute
 * read each value with Get(context). Execute finds the extension and writes one entry per field,
 * and any error is traced instead of thrown.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    public class AddLogFields : CodeActivity
    {
        [Category("Input")]
        [Browsable(true)]
        public Dictionary<string, InArgument> Fields { get; set; }

        public AddLogFields()
            : base()
        {
            Fields = new Dictionary<string, InArgument>();
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Each key becomes the runtime argument's name. Without this binding,
            // field.Value.Get(context) in Execute would have no runtime argument to read from.
            foreach (var field in this.Fields.Keys)
            {
                var arg = this.Fields[field];

                var binding = new RuntimeArgument(field, arg.ArgumentType, ArgumentDirection.In);
                metadata.Bind(arg, binding);
                metadata.AddArgument(binding);
            }
        }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var fieldExtension = context.GetExtension<Dictionary<string, object>>();
                // If there is no extension, or the extension has no "LogFields" key, the activity
                // finishes without doing anything.
                if (fieldExtension != null && fieldExtension.ContainsKey("LogFields"))
                {
                    var fields = fieldExtension["LogFields"] as Dictionary<string, object>;
                    if (fields == null)
                    {
                        fields = new Dictionary<string, object>();
                    }

                    foreach (var field in Fields)
                    {
                        try
                        {
                            // The indexer replaces a value already stored under the same key,
                            // where Add would throw. A field whose evaluation throws is skipped,
                            // so the other fields are still written.
                            fields[field.Key] = field.Value.Get(context);
                        }
                        catch
                        { }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error adding log fields. Exception: {0}", ex.ToString());
            }
        }
    }
}
