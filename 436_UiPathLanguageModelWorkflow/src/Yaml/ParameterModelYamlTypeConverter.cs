/*
 * Writes ParameterModel values as YAML events for the serializer built by LMYamlModelSerializer;
 * reading throws NotSupportedException. WriteYaml hands the model to EmitForParamModel, which
 * picks an emit path by exact Type. Objects become block mappings, lists become block sequences,
 * and activities become mappings with a fixed key order. Expressions are wrapped back in [[ ]],
 * and string literals are double-quoted. Children recurse with their own runtime type, and a null
 * child is written as a plain null scalar that the node deserializer reads back as null.
 */
using UiPath.LanguageModel.Workflow.Models;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Yaml
{
    internal class ParameterModelYamlTypeConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            // Accepts ParameterModel and every subclass, so nested models never reach the
            // serializer's default handling.
            return type.IsAssignableTo(typeof(ParameterModel));
        }

        public object? ReadYaml(IParser parser, Type type)
        {
            throw new NotSupportedException();
        }

        public void WriteYaml(IEmitter emitter, object? value, Type type)
        {
            // A null top-level value emits nothing, unlike a null nested value, which emits a
            // "null" scalar.
            if (value == null)
            {
                return;
            }

            var model = (ParameterModel)value;
            EmitForParamModel(emitter, model, type);
        }

        private void EmitForParamModel(IEmitter emitter, ParameterModel? model, Type? type)
        {
            if (model == null || type == null)
            {
                // Plain style matters: the node deserializer maps only an unquoted "null" back to
                // null.
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, "null", ScalarStyle.Plain, true, true));
                return;
            }

            // Types are compared exactly; a type outside these five emits no event.
            if (type == typeof(ObjectModel))
            {
                EmitForObjectModel(emitter, (ObjectModel)model);
            }
            else if (type == typeof(ParameterListParamModel))
            {
                EmitForParameterListParam(emitter, (ParameterListParamModel)model);
            }
            else if (type == typeof(ActivityModel))
            {
                EmitForActivityModel(emitter, (ActivityModel)model);
            }
            else if (type == typeof(ExpressionModel))
            {
                var exprModel = (ExpressionModel)model;
                var value = $"[[{exprModel.Value}]]";
                if (exprModel.__type != null)
                {
                    // For example, Value "x" with __type "Int32" is written as "[[(x) as Int32]]".
                    value = $"[[({exprModel.Value}) as {exprModel.__type}]]";
                }
                // Double quotes are needed because a plain scalar cannot begin with "[", which
                // YAML would read as the start of a flow sequence.
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, value, ScalarStyle.DoubleQuoted, true, true));
            }
            else if (type == typeof(StringLiteralModel))
            {
                var slModel = (StringLiteralModel)model;
                // Quoting keeps text such as "null" a string, since the deserializer's null check
                // applies only to plain scalars.
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, slModel.Value, ScalarStyle.DoubleQuoted, true, true));
            }
        }

        private void EmitForObjectModel(IEmitter emitter, ObjectModel model)
        {
            emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));
            // Entries are sorted with ParamModelComparer over each (key, value) pair instead of
            // being written in dictionary order.
            foreach(var kv in model.Properties.OrderBy(param => (param.Key, param.Value), new ParamModelComparer()))
            {
                emitter.Emit(new Scalar(kv.Key));
                // The child's runtime type drives dispatch; a null child yields a null type and so
                // a "null" scalar.
                EmitForParamModel(emitter, kv.Value, kv.Value?.GetType());
            }
            emitter.Emit(new MappingEnd());
        }

        private void EmitForParameterListParam(IEmitter emitter, ParameterListParamModel model) 
        {
            emitter.Emit(new SequenceStart(AnchorName.Empty, TagName.Empty, false, SequenceStyle.Block));
            foreach (var obj in model.Values)
            {
                EmitForParamModel(emitter, obj, obj?.GetType());
            }
            emitter.Emit(new SequenceEnd());
        }

        private void EmitForActivityModel(IEmitter emitter, ActivityModel model)
        {
            emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));
            // The keys thought, displayName and activity are always written first in this order;
            // the first two are double-quoted and the activity type is plain.
            emitter.Emit(new Scalar("thought"));
            emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, model.Thought, ScalarStyle.DoubleQuoted, true, true));
            emitter.Emit(new Scalar("displayName"));
            emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, model.DisplayName, ScalarStyle.DoubleQuoted, true, true));
            emitter.Emit(new Scalar("activity"));
            emitter.Emit(new Scalar(model.Type));
            // Optional keys are written only when set or true, so false booleans are omitted and
            // reading them back leaves those properties at their defaults.
            if (!string.IsNullOrEmpty(model.Id))
            {
                emitter.Emit(new Scalar("id"));
                emitter.Emit(new Scalar(model.Id));
            }
            if (model.IsDynamic)
            {
                emitter.Emit(new Scalar("isDynamic"));
                // bool.ToString() gives "True", which bool.TryParse accepts when the value is read
                // back.
                emitter.Emit(new Scalar(model.IsDynamic.ToString()));
            }
            if (model.IsConfigured)
            {
                emitter.Emit(new Scalar("isConfigured"));
                emitter.Emit(new Scalar(model.IsConfigured.ToString()));
            }
            if (!string.IsNullOrEmpty(model.DynamicActivityDetails))
            {
                emitter.Emit(new Scalar("dynamicActivityDetails"));
                emitter.Emit(new Scalar(model.DynamicActivityDetails));
            }
            if (model.CurrentActivity == true)
            {
                emitter.Emit(new Scalar("currentActivity"));
                emitter.Emit(new Scalar(model.CurrentActivity.ToString()));
            }

            // Params must be non-null here; an empty dictionary omits the "params" key entirely,
            // and its entries use the same sorting as EmitForObjectModel.
            if (model.Params.Count > 0)
            {
                emitter.Emit(new Scalar("params"));
                emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));
                foreach (var kv in model.Params.OrderBy(param => (param.Key, param.Value), new ParamModelComparer()))
                {
                    emitter.Emit(new Scalar(kv.Key));
                    EmitForParamModel(emitter, kv.Value, kv.Value?.GetType());
                }
                emitter.Emit(new MappingEnd());
            }

            emitter.Emit(new MappingEnd());
        }
    }
}
