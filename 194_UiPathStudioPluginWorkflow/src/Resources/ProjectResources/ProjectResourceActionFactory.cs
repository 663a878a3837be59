/*
 * Wraps a resource action factory so callers reach its type, icon, actions and handlers through
 * one class, and adds localized names for the New, Edit and Delete actions. CreateActionFactory
 * picks the wrapper: an expression-based source gets a subclass that also exposes a constructor
 * description built from the source's own. Display names come from the built-in strings or from
 * the source first, depending on a flag, and fall back to the raw action string.
 */
using System.Linq;
using UiPath.Activities.Contracts.NetFramework;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    public class ProjectResourceActionFactory
    {
        protected readonly ResourceActionFactory _source;

        protected ProjectResourceActionFactory(ResourceActionFactory source)
        {
            _source = source;
        }

        /// <summary>
        /// Use this instead of the protected constructor so that expression sources get the
        /// expression wrapper.
        /// </summary>
        public static ProjectResourceActionFactory CreateActionFactory(ResourceActionFactory source)
        {
            if (source is ExpressionResourceActionFactory expressionResourceActionFactory)
            {
                return new ProjectExpressionResourceActionFactory(expressionResourceActionFactory);
            }

            return new ProjectResourceActionFactory(source);
        }

        public void RegisterServices(IProjectResourceFactoryServices services)
        {
            // The registration key is fixed and does not depend on which source is wrapped.
            ResourceActionServices.Register(services, "ExpressionResourceServiceBase");
        }

        public System.Type Type => _source.Type;

        public string IconBrushUri => _source.IconBrushUri;

        public string[] Actions => _source.Actions;

        public ResourceActionHandler CreateActionHandler(string actionType, string workflowId, ResourceDefinition resourceDefinition)
        {
            return _source.CreateActionHandler(actionType, workflowId, resourceDefinition);
        }

        /// <summary>
        /// Returns null for any other action, which lets the ?? chains in GetActionDisplayName fall
        /// through.
        /// </summary>
        private string GetKnownActionDisplayName(string actionType)
        {
            switch (actionType)
            {
                case "New":
                    return strings.ProjectResource_ActionDisplayName_New;
                case "Edit":
                    return strings.ProjectResource_ActionDisplayName_Edit;
                case "Delete":
                    return strings.ProjectResource_ActionDisplayName_Delete;
            }

            return null;
        }

        /// <summary>
        /// Example: with the flag set, "Edit" yields the localized Edit string even if the source
        /// names it. With the flag clear, the source's name wins and the localized string is used
        /// only when the source returns null. An unknown "Rename" that neither names comes back as
        /// "Rename".
        /// </summary>
        public string GetActionDisplayName(string actionType, bool overrideKnownActions)
        {
            if (overrideKnownActions)
            {
                return GetKnownActionDisplayName(actionType) ?? _source.GetActionDisplayName(actionType) ?? actionType ;
            }

            return _source.GetActionDisplayName(actionType) ?? GetKnownActionDisplayName(actionType) ?? actionType;
        }
    }

    public class ProjectExpressionResourceActionFactory : ProjectResourceActionFactory
    {
        internal ProjectExpressionResourceActionFactory(ExpressionResourceActionFactory source) : base(source)
        {
            // Type reads the source stored by the base constructor, which has already run. A null
            // constructor definition or map leaves those fields null, and the argument map is
            // copied into a new list.
            ExpressionConstructorDefinition = new CodeAnalysis.TokenizableTypeInfo
            {
                ConstructorArgumentsMap =
                    source.ConstructorDefinition?.ConstructorArgumentsMap?.ToList(),
                ConstructorName = source.ConstructorDefinition?.ConstructorName,
                TypeName = Type.AssemblyQualifiedName
            };
        }

        public CodeAnalysis.TokenizableTypeInfo ExpressionConstructorDefinition { get; }
    }
}
