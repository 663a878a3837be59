// Stand-in for the studio's project resources contract: what a package's resource factories and action handlers
// implement, the resource definitions they act on and the services the studio registers for them by name.
using System;
using System.Activities.Presentation.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UiPath.Activities.Contracts.NetFramework.ProjectResources
{
    /// <summary>The names of the actions a resource factory offers.</summary>
    public static class ResourceActionTypes
    {
        public const string New = "New";
        public const string Open = "Open";
        public const string OpenLocation = "OpenLocation";
        public const string Edit = "Edit";
    }

    /// <summary>A project resource, by name.</summary>
    public abstract class ResourceDefinition
    {
        public string Name { get; set; }

        /// <summary>True for a resource that the edit action is creating.</summary>
        public bool IsNewResource { get; set; }
    }

    /// <summary>A resource that an activity of the workflow defines (the activity's model item).</summary>
    public class ActivityResourceDefinition : ResourceDefinition
    {
        public ModelItem Definition { get; set; }
    }

    /// <summary>A resource defined by an expression: its constructor's arguments, by option name.</summary>
    public class ExpressionResourceDefinition : ResourceDefinition
    {
        public Dictionary<string, object> Definition { get; set; }
    }

    /// <summary>How an expression resource's type is constructed: the constructor and its arguments' option names.</summary>
    public class TypeConstructorDefinition
    {
        public string ConstructorName { get; set; }

        /// <summary>Pairs of (option name, constructor parameter name).</summary>
        public KeyValuePair<string, string>[] ConstructorArgumentsMap { get; set; }
    }

    public class IsValidChangedEventArgs : EventArgs
    {
        public IsValidChangedEventArgs(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }

    /// <summary>One action on a resource; the studio shows its UiControl, then runs it.</summary>
    public abstract class ResourceActionHandler
    {
        public abstract string IconBrushUri { get; set; }

        public abstract object UiControl { get; }

        private bool _isValid = true;

        /// <summary>Whether the action's input is valid, so that the studio may run it.</summary>
        public bool IsValid
        {
            get => _isValid;
            protected set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    IsValidChanged?.Invoke(this, new IsValidChangedEventArgs(value));
                }
            }
        }

        /// <summary>Raised when <see cref="IsValid"/> changes.</summary>
        public event EventHandler<IsValidChangedEventArgs> IsValidChanged;

        /// <summary>Runs the action; returns the changed or new resource, or null.</summary>
        public abstract ResourceDefinition ExecuteAction();
    }

    /// <summary>Offers the actions on the resources of one type.</summary>
    public abstract class ResourceActionFactory
    {
        /// <summary>The names of the services (see <see cref="ResourceActionServices"/>) the actions need.</summary>
        public abstract string[] RequiredServices { get; }

        public abstract Type Type { get; }

        public abstract string IconBrushUri { get; }

        public abstract string[] Actions { get; }

        public abstract bool? IsAvailable();

        public abstract string GetActionDisplayName(string actionType);

        public abstract ResourceActionHandler CreateActionHandler(string actionType, string workflowId, ResourceDefinition resourceDefinition);
    }

    /// <summary>A factory of resources that are built by an expression (a constructor call).</summary>
    public abstract class ExpressionResourceActionFactory : ResourceActionFactory
    {
        public abstract TypeConstructorDefinition ConstructorDefinition { get; }
    }

    /// <summary>The studio's services for resource actions, registered and resolved by name.</summary>
    public static class ResourceActionServices
    {
        public const string ExpressionResourceServiceName = nameof(ExpressionResourceServiceBase);

        private static readonly ConcurrentDictionary<string, object> Services = new ConcurrentDictionary<string, object>();

        /// <summary>Registers (or replaces) the service under the name.</summary>
        public static void Register(object service, string name) => Services[name] = service;

        /// <summary>The service registered under the name, or null when none is or it is of another type.</summary>
        public static T Resolve<T>(string name) where T : class
            => name != null && Services.TryGetValue(name, out var service) ? service as T : null;
    }

    /// <summary>The studio's service for the resources of a workflow: names and the dynamic strings of paths.</summary>
    public abstract class ExpressionResourceServiceBase
    {
        /// <summary>The value of a dynamic string, with its references replaced.</summary>
        public abstract string ExpandString(string value);

        /// <summary>The dynamic string that stands for the value.</summary>
        public abstract string GenerateDynamicString(string value);

        /// <summary>The text shown for a dynamic string.</summary>
        public abstract string GetDynamicStringPreview(string dynamicString);

        /// <summary>A free resource name in the workflow, from the base name.</summary>
        public abstract string GenerateResourceName(string workflowId, string baseName);

        /// <summary>Why the name can't be given to a resource of the workflow, or null when it can.</summary>
        public abstract string GetResourceNameValidationError(string workflowId, string name);

        /// <summary>Renames the resource; why it could not be renamed (a validation error code), or null.</summary>
        public abstract string RenameResource(string workflowId, string oldName, string newName);
    }
}
