/*
 * Lets the workflow designer infer the result type of C# expressions and convert them to another
 * type. TryInferReturnType recompiles the expression as a reference or as a value through
 * CSharpDesignerHelper. On success it adds every collected namespace to the designer's imports by
 * reflection. TryMorphExpression rebuilds the expression text as a new expression of the requested
 * type.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.View;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    sealed class CSharpExpressionMorphHelper : ExpressionMorphHelper
    {
        public override bool TryInferReturnType(ActivityWithResult expression, EditingContext context, out Type returnType)
        {
            bool isValid = false;
            // Generic location expressions are recompiled as references, so the assignability
            // check applies. All others are recompiled as values.
            if (ExpressionHelper.IsGenericLocationExpressionType(expression))
            {
                CSharpDesignerHelper.RecompileCSharpReference(expression, context, out returnType, out var compileError, out var vbSettings);
                if (compileError == null)
                {
                    isValid = true;
                    if (vbSettings != null)
                    {
                        // ImportDesigner is looked up by name in the designer assembly, and its
                        // public static AddImport is called once per namespace with the editing
                        // context.
                        var type = typeof(DesignerView).Assembly.GetType("System.Activities.Presentation.View.ImportDesigner");
                        var method = type.GetMethod("AddImport", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                        if (method == null)
                            throw new ApplicationException("AddImport method not found");

                        foreach(var importReference in vbSettings.ImportReferences)
                        {
                            method.Invoke(null, new object[] {importReference.Import, context });
                        }                    
                    }
                }
            }
            else
            {
                CSharpDesignerHelper.RecompileCSharpValue(expression, context, out returnType, out var compileError, out var vbSettings);
                if (compileError == null)
                {
                    isValid = true;
                    if (vbSettings != null)
                    {
                        var type = typeof(DesignerView).Assembly.GetType("System.Activities.Presentation.View.ImportDesigner");
                        var method = type.GetMethod("AddImport", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                        if (method == null)
                            throw new ApplicationException("AddImport method not found");

                        foreach (var importReference in vbSettings.ImportReferences)
                        {
                            method.Invoke(null, new object[] { importReference.Import, context });
                        }
                    }
                }
            }

            // True only when compilation produced no error. returnType is set in every case, and
            // it is object after a failed compile.
            return isValid;
        }

        public override bool TryMorphExpression(ActivityWithResult expression, bool isLocationExpression, Type newType, EditingContext context, out ActivityWithResult newExpression)
        {
            string expressionString = ExpressionHelper.GetExpressionString(expression);
            // The expression is rebuilt with a new, empty ParserContext, and success is reported
            // for every input.
            newExpression = CSharpEditorHelper.CreateExpressionFromString(newType, expressionString, isLocationExpression, new ParserContext());
            return true;
        }
    }
}
