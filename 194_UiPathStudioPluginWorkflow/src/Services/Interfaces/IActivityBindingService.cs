using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IActivityBindingService
{
    ExpressionProviderResult GetBindingExpression(ExpressionContext expressionContext, Type type, string bindingName, ExpressionDirection direction);

    ExpressionPreview GetBindingPreview(ExpressionContext container, UiPathExpression bindingExpression);

    IEnumerable<BindingDefinition> GetAllBindingDefinitions(ModelItemExpressionContext container);

    IEnumerable<ExpressionWithPreview> GetAllBindingExpressions(ExpressionContext container);

    ModelItemExpressionContext GetBindingContextFor(ModelItem activity);
}
