/*
 * Writes ParameterModel trees as YAML events through YamlDotNet's emitter, and reading throws
 * NotSupportedException. WriteYaml dispatches on the type it is given. Nested values come back
 * into the same dispatch through EmitValue with their runtime type, so the tree is walked depth
 * first. Object models and step parameters become block mappings, parameter lists become block
 * sequences, and expressions and string literals become double-quoted scalars. A type that matches
 * no branch emits nothing.
 */
using System;
using UiPath.LanguageModel.Workflow.Models;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.YamlTypeConverters
{
    internal class ParameterModelYamlTypeConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            // Matches ParameterModel and every type assignable to it, so this one converter
            // handles the whole model hierarchy.
            return type.IsAssignableTo(typeof(ParameterModel));
        }

        public object ReadYaml(IParser parser, Type type)
        {
            throw new NotSupportedException();
        }

        public void WriteYaml(IEmitter emitter, object? value, Type type)
        {
            var paramModel = (ParameterModel)value!;

            EmitForParamModel(emitter, paramModel, type);
        }

        private void EmitForParamModel(IEmitter emitter, ParameterModel model, Type type)
        {
            // Each branch compares types exactly, so a subclass of one of these models falls
            // through every check.
            if (type == typeof(ObjectModel))
            {
                EmitForObjectModel(emitter, (ObjectModel)model);
                return;
            }

            if (type == typeof(ParameterListParamModel))
            {
                EmitForParameterListParam(emitter, (ParameterListParamModel)model);
                return;
            }

            if (type == typeof(StepModel))
            {
                EmitForStepModel(emitter, (StepModel)model);
                return;
            }

            if (type == typeof(ExpressionModel))
            {
                var exprModel = (ExpressionModel)model;
                // Expressions are wrapped in double brackets, so a Value of x + 1 is written as
                // "[[x + 1]]", while string literals are written unwrapped.
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, $"[[{exprModel.Value}]]", ScalarStyle.DoubleQuoted, true, true));
                return;
            }

            if (type == typeof(StringLiteralModel))
            {
                var strModel = (StringLiteralModel)model;
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, strModel.Value, ScalarStyle.DoubleQuoted, true, true));
                return;
            }
        }

        private void EmitForObjectModel(IEmitter emitter, ObjectModel model)
        {
            emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));

            foreach (var (key, value) in model.Properties)
            {
                emitter.Emit(new Scalar(key));

                EmitValue(emitter, value);
            }

            emitter.Emit(new MappingEnd());
        }

        private void EmitValue(IEmitter emitter, ParameterModel? value)
        {
            if (value is null)
            {
                // A missing value is written as an unquoted null, so YAML reads it back as null
                // and not as the text "null".
                emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, "null", ScalarStyle.Plain, true, false));
                return;
            }

            // Uses the runtime type rather than the declared one, so an ExpressionModel nested in
            // an ObjectModel reaches its own branch.
            EmitForParamModel(emitter, value, value.GetType());
        }

        private void EmitForParameterListParam(IEmitter emitter, ParameterListParamModel model)
        {
            emitter.Emit(new SequenceStart(AnchorName.Empty, TagName.Empty, false, SequenceStyle.Block));

            foreach (var value in model.Values)
            {
                EmitValue(emitter, value);
            }

            emitter.Emit(new SequenceEnd());
        }

        private void EmitForStepModel(IEmitter emitter, StepModel model)
        {
            emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));
            // Keys are always written in the order thought, displayName, activity, then params.
            emitter.Emit(new Scalar("thought"));
            emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, model.Thought, ScalarStyle.DoubleQuoted, true, true));
            emitter.Emit(new Scalar("displayName"));
            emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, model.DisplayName, ScalarStyle.DoubleQuoted, true, true));
            emitter.Emit(new Scalar("activity"));
            // The activity name is a plain scalar, unlike the quoted thought and display name.
            emitter.Emit(new Scalar(model.Activity));

            // An empty Params dictionary leaves out the params key entirely instead of writing an
            // empty mapping.
            if (model.Params.Count > 0)
            {
                emitter.Emit(new Scalar("params"));

                emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, false, MappingStyle.Block));

                foreach (var (key, value) in model.Params)
                {
                    emitter.Emit(new Scalar(key));

                    EmitValue(emitter, value);
                }

                emitter.Emit(new MappingEnd());
            }

            emitter.Emit(new MappingEnd());
        }
    }
}
