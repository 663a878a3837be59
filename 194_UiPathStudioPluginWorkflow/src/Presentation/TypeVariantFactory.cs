using System;
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    /// <summary>
    /// Builds the type variants that the widgets' items edit: the type a property or argument has
    /// (OriginalType) and, for an argument type such as InArgument&lt;int&gt;, the type of its
    /// expression (int). Array and enum tell of the expression type where there is one, else of
    /// the type itself.
    /// </summary>
    public static class TypeVariantFactory
    {
        public static ITypeVariant CreateTypeVariant(Type type)
        {
            return new TypeVariant(type, GetArgumentExpressionType(type));
        }

        /// <summary>
        /// The variant with another expression type: an argument type keeps its kind and
        /// direction over the new type; any other type stays as it is.
        /// </summary>
        public static ITypeVariant CreateTypeVariant(ITypeVariant typeVariant, Type expressionType)
        {
            var originalType = typeVariant?.OriginalType;
            if (expressionType != null && GetArgumentExpressionType(originalType) != null)
            {
                originalType = originalType.GetGenericTypeDefinition().MakeGenericType(expressionType);
            }

            return new TypeVariant(originalType ?? expressionType, expressionType);
        }

        /// <summary>The variant of an argument of the given direction over the given type.</summary>
        public static ITypeVariant CreateGenericArgumentTypeVariant(ArgumentDirection direction, Type argumentType)
        {
            var definition = direction switch
            {
                ArgumentDirection.Out => typeof(OutArgument<>),
                ArgumentDirection.InOut => typeof(InOutArgument<>),
                _ => typeof(InArgument<>),
            };

            return new TypeVariant(definition.MakeGenericType(argumentType), argumentType);
        }

        /// <summary>The type of the variant's expression; null where the variant has none.</summary>
        public static Type GetExpressionType(ITypeVariant typeVariant)
        {
            return typeVariant is TypeVariant variant ? variant.ExpressionType : GetArgumentExpressionType(typeVariant?.OriginalType);
        }

        private static Type GetArgumentExpressionType(Type type)
        {
            return type != null && type.IsGenericType && typeof(Argument).IsAssignableFrom(type)
                ? type.GetGenericArguments()[0]
                : null;
        }

        private sealed class TypeVariant : ITypeVariant
        {
            public TypeVariant(Type originalType, Type expressionType)
            {
                OriginalType = originalType;
                ExpressionType = expressionType;
            }

            public Type OriginalType { get; }

            public Type ExpressionType { get; }

            public bool IsArray => (ExpressionType ?? OriginalType)?.IsArray == true;

            public bool IsEnum => (ExpressionType ?? OriginalType)?.IsEnum == true;
        }
    }
}
