/*
 * Builds workflow expressions and argument references in either Visual Basic or C# form. The
 * language is chosen once, from the type passed to the constructor. Each factory method reads that
 * single read-only flag to pick the VisualBasic or CSharp variant, so one instance only produces
 * objects of one language.
 */
using System;
using System.Activities;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;

namespace UiPath.Shared.Activities.Services
{
    public class GetType : IGetType
    {
        private readonly bool _isVisualBasic;
        
        public GetType(Type valueType)
        {
            // Only the open generic VisualBasicValue<> selects Visual Basic. A closed type such as
            // VisualBasicValue<string>, or any other type, selects C#.
            _isVisualBasic = valueType == typeof(VisualBasicValue<>);
        }
        
        public CodeActivity<T> GetExpression<T>(string expressionText)
        {
            return _isVisualBasic ? new VisualBasicValue<T>(expressionText) : new CSharpValue<T>(expressionText); 
        }

        public OutArgument<T> CreateOutArgumentReference<T>(string name)
        {
            return _isVisualBasic ? (OutArgument<T>)new VisualBasicReference<T>(name) : (OutArgument<T>)new CSharpReference<T>(name);
        }

        public InOutArgument<T> CreateInOutArgumentReference<T>(string name)
        {
            return _isVisualBasic ? (InOutArgument<T>)new VisualBasicReference<T>(name) : (InOutArgument<T>)new CSharpReference<T>(name);
        }

        public Type GetTypeOfReference()
        {
            if (!_isVisualBasic)
            {
                return typeof(CSharpReference<>);
            }
            return typeof(VisualBasicReference<>);
        }
    }
}
