/*
 * Reads a workflow XAML file and reports structural problems as warning-level error sources.
 * GetErrors runs CheckStructure first. Only when it yields nothing does the same reader go on to
 * ReadVariables and CheckWorkspace, so the reader's position after the structure checks matters.
 * CheckStructure checks, in order, the namespace declarations, the Implementation member, the root
 * activity type and a Variables member, and stops at the first fatal problem. CheckWorkspace
 * requires exactly one workbook-typed variable whose default value parses as a workspace. Any
 * exception along the way becomes a single "could not read" warning instead.
 */
using System;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xaml;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Validation;

internal sealed class BusinessWorkflowStructureValidatorService : IBusinessWorkflowStructureValidatorService
{
    /// <summary>
    /// Created on first use only, so the tokenizer is built only when a workbook-typed variable
    /// with a non-blank default value is found.
    /// </summary>
    private readonly Lazy<IExpressionTokenizer> _expressionTokenizer;
    /// <summary>
    /// Namespace URIs the file must declare; it currently holds one entry.
    /// </summary>
    private readonly string[] _expectedNamespaces =
    [
        BusinessProjectConstants.WorkbookType.TypeXamlNamespace
    ];

    public BusinessWorkflowStructureValidatorService(Func<IExpressionTokenizer> expressionTokenizerFactory)
    {
        _expressionTokenizer = new Lazy<IExpressionTokenizer>(expressionTokenizerFactory);
    }
    
    public IEnumerable<ErrorSource> GetErrors(string filePath)
    {
        try
        {
            using var reader = new XamlXmlReader(File.OpenRead(filePath));

            // ToArray forces the lazy iterator here. That moves the reader through the namespaces,
            // Implementation, the root object and Variables before ReadVariables reads from the
            // same reader.
            var structureErrors = CheckStructure(reader, filePath).ToArray();
            if (structureErrors.Any())
            {
                return structureErrors;
            }
            
            // Reached only when every structure check passed, including finding the Variables
            // member.
            var variables = reader.ReadVariables().ToArray();
            return CheckWorkspace(variables, filePath).ToArray();
        }
        catch (Exception exception)
        {
            // Failures while opening or parsing are traced, then returned as one warning that
            // includes the exception message.
            Trace.TraceError(exception.ToString());
            return
            [
                ErrorSourceFactory.CreateErrorSource(
                    string.Format(ExceptionMessages.BusinessWorkflow_CouldNotReadFile, exception.Message),
                    filePath,
                    TraceLevel.Warning)
            ];
        }
    }   
    
    private bool HasNeededNamespaces(IEnumerable<string> existingNamespaces,
        out IEnumerable<string> missingNamespaces)
    {
        // Set difference. For example, expected {W} against declared {A, B} gives missing {W}, and
        // the method returns false.
        missingNamespaces = _expectedNamespaces.Except(existingNamespaces).ToArray();
        return missingNamespaces.Count() == 0;
    }
    
    private BusinessWorkbookOptions GetWorkbookOptions(string expression, string name)
    {
        // A variable without a default expression yields null, so it is never counted as a
        // workspace.
        if(string.IsNullOrWhiteSpace(expression))
        {
            return null;
        }
        return WorkspaceHelper.GetWorkspaceOptions(expression,
            name,
            _expressionTokenizer.Value,
            BusinessProjectConstants.WorkbookTypeInfoDefinition);
    }

    /// <summary>
    /// Counts workspace variables and stops at two, because only zero, one or more than one
    /// matters. At most one of the two warnings is yielded. For example, three workspace variables
    /// stop the loop at 2 and give the TooMany warning.
    /// </summary>
    private IEnumerable<ErrorSource> CheckWorkspace(IEnumerable<XamlVariable> variables, string filePath)
    {
        int workspaceVariables = 0;
        foreach (var variable in variables)
        {
            // Only variables with exactly one type argument that matches the workbook type's name
            // and XAML namespace are inspected. SingleOrDefault throws if there are several
            // arguments, and GetErrors turns that into the read warning.
            if(variable.Type?.TypeArguments?.SingleOrDefault() is { } innerType &&
               innerType.PreferredXamlNamespace == BusinessProjectConstants.WorkbookType.TypeXamlNamespace &&
               innerType.Name == BusinessProjectConstants.WorkbookType.TypeName)
            {
                BusinessWorkbookOptions options = GetWorkbookOptions(variable.DefaultValue, variable.Name);
                if(options is {IsWorkspace: true})
                {
                    workspaceVariables++;
                    
                    // Stop searching once we hit 2 variables, there's a need for only a flag.
                    if(workspaceVariables > 1)
                    {
                        break;
                    }
                }
            }
        }
        
        if (workspaceVariables == 0)
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                    ExceptionMessages.BusinessWorkflow_MissingWorkspaceVariable,
                    filePath,
                    TraceLevel.Warning);
        }
        
        if (workspaceVariables > 1)
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                    ExceptionMessages.BusinessWorkflow_TooManyWorkspaceVariables,
                    filePath,
                    TraceLevel.Warning);
        }
    }

    private IEnumerable<ErrorSource> CheckStructure(XamlXmlReader reader, string filePath)
    {
        if (HasNeededNamespaces(
            reader.ReadNamespaces().Select(ns => ns.Namespace).ToArray(),
            out var missingNamespaces) == false)
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                string.Format(ExceptionMessages.BusinessWorkflow_MissingNamespaceDeclarations,
                    string.Join(", ", missingNamespaces)),
                filePath,
                TraceLevel.Warning);
            
            yield break;
        }
            
        // Enters the top-level object so that SeekMember searches its members.
        reader.StartReadObject();

        if (!reader.SeekMember("Implementation"))
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                    ExceptionMessages.BusinessWorkflow_MissingActivityBuilderImplementation,
                    filePath,
                    TraceLevel.Warning);
            yield break;
        }
                
        // The object under Implementation is the root activity.
        var rootType = reader.StartReadObject();

        // The root is accepted if it matches the business sequence type by both name and
        // namespace, or if its underlying CLR type is Sequence.
        if ((rootType.Name != BusinessProjectConstants.BusinessSequenceType.TypeName ||
                rootType.PreferredXamlNamespace != BusinessProjectConstants.BusinessSequenceType.TypeXamlNamespace)
            && rootType.UnderlyingType != typeof(Sequence))
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                ExceptionMessages.BusinessWorkflow_InvalidRootActivity,
                filePath,
                TraceLevel.Warning);
            
            // early exit for invalid root activity.
            yield break;
        }

        // This is the last check, so no yield break follows. A missing Variables member still
        // keeps GetErrors from checking workspaces.
        if (!reader.SeekMember("Variables"))
        {
            yield return ErrorSourceFactory.CreateErrorSource(
                ExceptionMessages.BusinessWorkflow_MissingVariables,
                filePath,
                TraceLevel.Warning);
        }
    }
}
