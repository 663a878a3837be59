// Stand-in for the workflow's expression activities: literals, references to variables and
// delegate arguments, and expressions kept as source text in Visual Basic or C#. Nothing is
// compiled or evaluated.
using System.Collections.Generic;
using System.Reflection;
using System.Xaml;

namespace System.Activities.Expressions
{
    public sealed class Literal<T> : CodeActivity<T>, XamlIntegration.IValueSerializableExpression
    {
        public Literal() { }
        public Literal(T value) => Value = value;
        public T Value { get; set; }

        public bool CanConvertToString(object context) => Value is null || Value is string || Value.GetType().IsPrimitive || Value is Enum;
        public string ConvertToString(object context) => Value?.ToString();
        public override string ToString() => Value?.ToString() ?? "null";
    }

    /// <summary>An expression written as a lambda over the activity context; kept, not compiled.</summary>
    public sealed class LambdaValue<TResult> : CodeActivity<TResult>
    {
        public LambdaValue(Linq.Expressions.Expression<Func<ActivityContext, TResult>> lambdaValue) => LambdaExpression = lambdaValue;
        public Linq.Expressions.Expression<Func<ActivityContext, TResult>> LambdaExpression { get; }
    }

    public sealed class VariableValue<T> : CodeActivity<T>
    {
        public VariableValue() { }
        public VariableValue(Variable variable) => Variable = variable;
        public Variable Variable { get; set; }
    }

    public sealed class VariableReference<T> : CodeActivity<Location<T>>
    {
        public VariableReference() { }
        public VariableReference(Variable variable) => Variable = variable;
        public Variable Variable { get; set; }
    }

    public sealed class DelegateArgumentValue<T> : CodeActivity<T>
    {
        public DelegateArgumentValue() { }
        public DelegateArgumentValue(DelegateArgument delegateArgument) => DelegateArgument = delegateArgument;
        public DelegateArgument DelegateArgument { get; set; }
    }

    public sealed class DelegateArgumentReference<T> : CodeActivity<Location<T>>
    {
        public DelegateArgumentReference() { }
        public DelegateArgumentReference(DelegateArgument delegateArgument) => DelegateArgument = delegateArgument;
        public DelegateArgument DelegateArgument { get; set; }
    }

    /// <summary>An expression written as source text in a language the workflow compiles.</summary>
    public interface ITextExpression
    {
        string ExpressionText { get; }
        string Language { get; }
        bool RequiresCompilation { get; }
        Linq.Expressions.Expression GetExpressionTree();
    }

    public class AssemblyReference
    {
        private Assembly _assembly;
        private AssemblyName _assemblyName;

        public AssemblyReference() { }

        /// <summary>A reference by assembly name (simple or full).</summary>
        public AssemblyReference(string assemblyName) => _assemblyName = new AssemblyName(assemblyName);

        public Assembly Assembly
        {
            get => _assembly;
            set
            {
                _assembly = value;
                if (value is not null && _assemblyName is null) _assemblyName = value.GetName();
            }
        }

        public AssemblyName AssemblyName
        {
            get => _assemblyName;
            set => _assemblyName = value;
        }

        public static implicit operator AssemblyReference(Assembly assembly) => new() { Assembly = assembly };
        public static implicit operator AssemblyReference(AssemblyName assemblyName) => new() { AssemblyName = assemblyName };

        public override string ToString() => _assemblyName?.Name ?? string.Empty;
    }

    /// <summary>The namespaces and assemblies that a workflow's text expressions are compiled with, attached to its root.</summary>
    public static class TextExpression
    {
        public static readonly AttachableMemberIdentifier NamespacesForImplementationProperty = new(typeof(TextExpression), "NamespacesForImplementation");
        public static readonly AttachableMemberIdentifier ReferencesForImplementationProperty = new(typeof(TextExpression), "ReferencesForImplementation");
        public static readonly AttachableMemberIdentifier NamespacesProperty = new(typeof(TextExpression), "Namespaces");
        public static readonly AttachableMemberIdentifier ReferencesProperty = new(typeof(TextExpression), "References");

        public static IList<string> GetNamespacesForImplementation(object target) => Get<string>(target, NamespacesForImplementationProperty);
        public static void SetNamespacesForImplementation(object target, IList<string> namespaces) => Set(target, NamespacesForImplementationProperty, namespaces);
        public static IList<AssemblyReference> GetReferencesForImplementation(object target) => Get<AssemblyReference>(target, ReferencesForImplementationProperty);
        public static void SetReferencesForImplementation(object target, IList<AssemblyReference> references) => Set(target, ReferencesForImplementationProperty, references);
        public static IList<string> GetNamespaces(object target) => Get<string>(target, NamespacesProperty);
        public static void SetNamespaces(object target, IList<string> namespaces) => Set(target, NamespacesProperty, namespaces);
        public static IList<AssemblyReference> GetReferences(object target) => Get<AssemblyReference>(target, ReferencesProperty);
        public static void SetReferences(object target, IList<AssemblyReference> references) => Set(target, ReferencesProperty, references);

        /// <summary>The namespaces of the workflow that the activity was prepared in: those of its root's implementation, else of its root.</summary>
        public static IList<string> GetNamespacesInScope(Activity activity) => InScope(activity, GetNamespacesForImplementation, GetNamespaces);

        /// <summary>The references of the workflow that the activity was prepared in: those of its root's implementation, else of its root.</summary>
        public static IList<AssemblyReference> GetReferencesInScope(Activity activity) => InScope(activity, GetReferencesForImplementation, GetReferences);

        private static IList<T> InScope<T>(Activity activity, Func<object, IList<T>> forImplementation, Func<object, IList<T>> own)
        {
            ArgumentNullException.ThrowIfNull(activity);
            var root = activity.RootActivity ?? activity;
            var list = forImplementation(root);
            return list.Count > 0 ? list : own(root);
        }

        private static IList<T> Get<T>(object target, AttachableMemberIdentifier property)
        {
            // An ActivityBuilder and the DynamicActivity built from it share one list: it is kept on
            // whichever of them it was set on.
            if (AttachablePropertyServices.TryGetProperty(target, property, out IList<T> list) && list is not null) return list;
            list = new List<T>();
            AttachablePropertyServices.SetProperty(target, property, list);
            return list;
        }

        private static void Set<T>(object target, AttachableMemberIdentifier property, IList<T> value)
        {
            if (value is null || value.Count == 0) AttachablePropertyServices.RemoveProperty(target, property);
            else AttachablePropertyServices.SetProperty(target, property, value);
        }
    }
}

namespace System.Activities.XamlIntegration
{
    /// <summary>An expression that can be written back as its source text.</summary>
    public interface IValueSerializableExpression
    {
        bool CanConvertToString(object context);
        string ConvertToString(object context);
    }

    public static class ActivityXamlServices
    {
        /// <summary>A reader that makes the loader return the workflow's design-time builder; it hands on the XAML it wraps.</summary>
        public static System.Xaml.XamlReader CreateBuilderReader(System.Xaml.XamlReader innerReader) => innerReader;

        /// <summary>
        /// Loads a workflow with no body (an Activity root, its x:Class as the name) as a dynamic activity;
        /// any other XAML goes to the XAML services, which refuse loading in this build.
        /// </summary>
        public static Activity Load(System.Xaml.XamlReader xamlReader, ActivityXamlServicesSettings settings)
        {
            if (xamlReader is System.Xaml.XamlXmlReader { Text: { } text })
            {
                var root = System.Xml.Linq.XDocument.Parse(text).Root;
                if (root.Name == System.Xml.Linq.XName.Get("Activity", "http://schemas.microsoft.com/netfx/2009/xaml/activities")
                    && !root.HasElements)
                {
                    return new DynamicActivity { Name = (string)root.Attribute(System.Xml.Linq.XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")) };
                }
            }

            return (Activity)System.Xaml.XamlServices.Load(xamlReader);
        }
    }

    public class ActivityXamlServicesSettings
    {
        public bool CompileExpressions { get; set; }
    }
}

namespace System.Activities.Presentation.Expressions
{
    using System.Xaml;

    /// <summary>The expression language that an activity's expressions are edited in, attached to it.</summary>
    public static class ExpressionActivityEditor
    {
        public static readonly AttachableMemberIdentifier ExpressionActivityEditorProperty = new(typeof(ExpressionActivityEditor), "ExpressionActivityEditor");

        public static string GetExpressionActivityEditor(object target) =>
            AttachablePropertyServices.TryGetProperty<string>(target, ExpressionActivityEditorProperty, out var value) ? value : null;

        public static void SetExpressionActivityEditor(object target, string name) =>
            AttachablePropertyServices.SetProperty(target, ExpressionActivityEditorProperty, name);
    }
}

namespace Microsoft.VisualBasic.Activities
{
    using System;
    using System.Activities;
    using System.Activities.Expressions;
    using System.Collections.Generic;
    using System.Xaml;

    /// <summary>The Visual Basic imports of a workflow, attached to its root.</summary>
    public class VisualBasicSettings
    {
        public ISet<VisualBasicImportReference> ImportReferences { get; } = new HashSet<VisualBasicImportReference>();
    }

    public class VisualBasicImportReference
    {
        public string Assembly { get; set; }
        public string Import { get; set; }
    }

    public static class VisualBasic
    {
        public static readonly AttachableMemberIdentifier SettingsProperty = new(typeof(VisualBasic), "Settings");

        public static VisualBasicSettings GetSettings(object target) =>
            AttachablePropertyServices.TryGetProperty<VisualBasicSettings>(target, SettingsProperty, out var value) ? value : null;

        public static void SetSettings(object target, VisualBasicSettings settings) =>
            AttachablePropertyServices.SetProperty(target, SettingsProperty, settings);
    }

    public sealed class VisualBasicValue<TResult> : CodeActivity<TResult>, ITextExpression
    {
        public VisualBasicValue() { }
        public VisualBasicValue(string expressionText) => ExpressionText = expressionText;
        public string ExpressionText { get; set; }
        public string Language => "VB";
        public bool RequiresCompilation => true;
        public System.Linq.Expressions.Expression GetExpressionTree() => throw new NotSupportedException("Expressions are not compiled in this build.");
        public override string ToString() => ExpressionText;
    }

    public sealed class VisualBasicReference<TResult> : CodeActivity<Location<TResult>>, ITextExpression
    {
        public VisualBasicReference() { }
        public VisualBasicReference(string expressionText) => ExpressionText = expressionText;
        public string ExpressionText { get; set; }
        public string Language => "VB";
        public bool RequiresCompilation => true;
        public System.Linq.Expressions.Expression GetExpressionTree() => throw new NotSupportedException("Expressions are not compiled in this build.");
        public override string ToString() => ExpressionText;
    }
}

namespace Microsoft.CSharp.Activities
{
    using System;
    using System.Activities;
    using System.Activities.Expressions;

    public class CSharpValue<TResult> : CodeActivity<TResult>, ITextExpression
    {
        public CSharpValue() { }
        public CSharpValue(string expressionText) => ExpressionText = expressionText;
        public string ExpressionText { get; set; }
        public string Language => "C#";
        public bool RequiresCompilation => true;
        public System.Linq.Expressions.Expression GetExpressionTree() => throw new NotSupportedException("Expressions are not compiled in this build.");
        public override string ToString() => ExpressionText;
    }

    public class CSharpReference<TResult> : CodeActivity<Location<TResult>>, ITextExpression
    {
        public CSharpReference() { }
        public CSharpReference(string expressionText) => ExpressionText = expressionText;
        public string ExpressionText { get; set; }
        public string Language => "C#";
        public bool RequiresCompilation => true;
        public System.Linq.Expressions.Expression GetExpressionTree() => throw new NotSupportedException("Expressions are not compiled in this build.");
        public override string ToString() => ExpressionText;
    }
}
