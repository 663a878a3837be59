using System;
using System.Activities;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;

namespace UiPath.Shared.Activities.Services
{
    /// <summary>
    /// The expression language of the open project, which new arguments' expressions are written in;
    /// Visual Basic until it is set.
    /// </summary>
    internal static class ArgumentFactoryHelper
    {
        public static Language ProjectLanguage { get; private set; } = Language.VisualBasic;

        public static void SetProjectLanguage(int language)
        {
            ProjectLanguage = language == (int)Language.CSharp ? Language.CSharp : Language.VisualBasic;
        }

        public static InArgument<string> CreateLiteralArgument(string value) => new InArgument<string>(value);

        /// <summary>
        /// An argument whose value is the expression's text in the project language.
        /// </summary>
        public static InArgument<T> CreateValueArgument<T>(string expression) =>
            ProjectLanguage == Language.CSharp
                ? new InArgument<T>(new CSharpValue<T>(expression))
                : new InArgument<T>(new VisualBasicValue<T>(expression));

        /// <summary>
        /// An argument of the value's own type holding the value as a literal, for values whose type
        /// is known only at run time (an enum picked in the designer).
        /// </summary>
        public static InArgument CreateLiteralWithReflection(object value) =>
            (InArgument)Activator.CreateInstance(typeof(InArgument<>).MakeGenericType(value.GetType()), value);

        /// <summary>
        /// CreateValueArgument for an argument type known only at run time: an InArgument of that
        /// type whose value is the expression's text in the project language.
        /// </summary>
        public static object CreateValueArgumentWithReflection(string expressionText, Type argumentType)
        {
            var valueType = (ProjectLanguage == Language.CSharp ? typeof(CSharpValue<>) : typeof(VisualBasicValue<>))
                .MakeGenericType(argumentType);
            var expression = Activator.CreateInstance(valueType, expressionText);
            return Activator.CreateInstance(typeof(InArgument<>).MakeGenericType(argumentType), expression);
        }
    }
}
