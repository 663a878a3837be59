/*
 * Provides name, rename and string-expansion services for expression resources kept as root
 * variables of a workflow designer. Names are checked and generated against the designer's current
 * root variable names, and a rename runs the same validation before it sets the Name property. The
 * string methods delegate to the design-time expander or the expression service and return blank
 * input unchanged. RegisterServices hands this instance to each resource action factory.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    public class ProjectResourceFactoryServices : ExpressionResourceServiceBase, IProjectResourceFactoryServices
    {
        private readonly IDesignerRepository _designerRepository;
        private readonly IDesignTimeExpressionExpanderService _designTimeExpressionExpander;
        private readonly IExpressionService _expressionService;
        
        public ProjectResourceFactoryServices(
            IDesignerRepository designerRepository, 
            IDesignTimeExpressionExpanderService designTimeExpressionExpander,
            IExpressionService expressionService)
        {
            _designerRepository = designerRepository;
            _designTimeExpressionExpander = designTimeExpressionExpander;
            _expressionService = expressionService;
        }

        /// <summary>
        /// Returns an error code, or null when the name is acceptable. The checks run in order:
        /// empty, then duplicate against existing root names, then the VB identifier rules, and
        /// "Empty" can come from either emptiness check. Without a designer only the null-or-empty
        /// check applies, so any non-empty name passes.
        /// </summary>
        public override string GetResourceNameValidationError(string workflowId, string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return "Empty";
            }
            
            var designer = _designerRepository.GetDesigner(workflowId);
            if (designer != null)
            {
                // The comparison is exact and case-sensitive on each root variable's current Name
                // value.
                if (designer.GetRootVariables().Any(v => v.Properties["Name"].Value.GetCurrentValue()?.ToString() == resourceName))
                {
                    return "Duplicate";
                }

                if (!VbIdentifierValidationRules.CheckIsEmpty(resourceName).IsValid)
                {
                    return "Empty";
                }

                if (!VbIdentifierValidationRules.HasInvalidCharacters(resourceName).IsValid)
                {
                    return "Invalid";
                }
            }

            return null;
        }

        public override string GenerateResourceName(string workflowId, string seed)
        {
            var designer = _designerRepository.GetDesigner(workflowId);
            if (designer != null)
            {
                var rootVariables = designer.GetRootVariables().Select(mi => mi.Properties["Name"].Value.GetCurrentValue()?.ToString()).ToArray();
                // The seed is converted with ToValidClassName('_') first, so collisions are
                // checked against the converted name.
                var targetName = seed.ToValidClassName('_');
                var nameToUse = targetName;
                var suffix = 1;
                // Suffixes start at 2. If "Total" and "Total2" exist, the loop tries "Total2" and
                // then returns "Total3".
                while (rootVariables.Contains(nameToUse))
                {
                    nameToUse = $"{targetName}{++suffix}";
                }
                
                return nameToUse;
            }

            // Null when the workflow has no designer.
            return null;
        }

        public override string RenameResource(string workflowId, string existingName, string newName)
        {
            // An unchanged name returns null without touching the designer.
            if (newName == existingName)
            {
                return null;
            }

            var designer = _designerRepository.GetDesigner(workflowId);
            if (designer != null)
            {
                var errorCode = GetResourceNameValidationError(workflowId, newName);
                if (!string.IsNullOrEmpty(errorCode))
                {
                    return errorCode;
                }

                // When no root variable has existingName, it returns null and makes no change.
                var variable = designer.GetRootVariables().FirstOrDefault(mi => mi.GetVariableName() == existingName);
                if (variable == null)
                {
                    return null;
                }

                variable.Properties["Name"].SetValue(newName);
            }

            return null;
        }

        public void RegisterServices(IEnumerable<ProjectResourceActionFactory> factories)
        {
            foreach (var factory in factories)
            {
                // Each factory receives this instance through its own RegisterServices.
                factory.RegisterServices(this);
            }
        }
        
        public override string ExpandString(string originalExpression)
        {
            if (string.IsNullOrWhiteSpace(originalExpression))
            {
                return originalExpression;
            }

            return _designTimeExpressionExpander.ExpandString(originalExpression);
        }
        
        public override string GenerateDynamicString(string originalValue)
        {
            if (string.IsNullOrWhiteSpace(originalValue))
            {
                return originalValue;
            }

            var expanded = _designTimeExpressionExpander.GenerateDynamicString(originalValue);
            // Unchanged values are wrapped in quotes to form a string literal unless they already
            // start or end with a quote. For example, abc becomes "abc", but "abc is left as it
            // is.
            if (expanded == originalValue && !expanded.StartsWith("\"") && !expanded.EndsWith("\""))
            {
                expanded = $"\"{originalValue}\"";
            }
            
            return expanded;
        }
        
        public override string GetDynamicStringPreview(string expression)
        {
            if(string.IsNullOrWhiteSpace(expression))
                return expression;       
            // Uses the first preview, or the expression itself when there is none, and then strips
            // the text-composer placeholders.
            return TextComposerExpressionParser.RemoveExpressionPlaceholders(_expressionService.GetPreviewsFor(expression, null, null).FirstOrDefault()?.Preview ?? expression);
        }
    }
}
