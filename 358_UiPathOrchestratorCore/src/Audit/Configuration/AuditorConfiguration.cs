/*
 * Holds process-wide audit settings in static collections that a one-time load fills and every
 * instance then reads. The first constructor call runs LoadConfiguration under a lock, and later
 * instances skip it, so all instances share the same data. The private helpers append to the
 * ignore and folder-context lists or register component and entity configurators. The public
 * methods answer lookups from these collections: settings per component, settings per type with a
 * default for unregistered types, whether a type is ignored for an action, and whether a component
 * or type name uses folder context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Core.Alerts.Model;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.Model.Authorization;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public partial class AuditorConfiguration : IAuditorConfiguration
    {
        /// <summary>
        /// Guards the one-time load, and _configured lets later calls return without taking the
        /// lock.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static bool _configured;
        /// <summary>
        /// ConfigureComponent and ConfigureEntity fill these maps with Dictionary.Add, so
        /// registering the same component or type twice throws ArgumentException.
        /// </summary>
        private static readonly Dictionary<AuditComponent, IAuditorComponentConfigurator> ComponentsConfig = new Dictionary<AuditComponent, IAuditorComponentConfigurator>();
        private static readonly Dictionary<Type, IAuditorTypeConfigurator> TypesConfig = new Dictionary<Type, IAuditorTypeConfigurator>();
        private static readonly List<Type> IgnoredTypes = new List<Type>();
        private static readonly List<AuditComponent> FolderContextComponents = new List<AuditComponent>();
        private static readonly List<Type> IgnoredFolderContextForTypes = new List<Type>();

        public AuditorConfiguration()
        {
            Init();
        }

        public IAuditorComponentConfigurator GetConfigurationForComponent(AuditComponent component)
        {
            return ComponentsConfig.TryGetValue(component, out var config) ? config : null;
        }

        public IAuditorTypeConfigurator GetConfigurationForType(Type type)
        {
            // An unregistered type gets a new default configurator built for it on every call, so
            // nothing is cached for it.
            return TypesConfig.TryGetValue(type, out var cfg) ? cfg : AuditorTypeConfigurator.Default(type);
        }

        public bool ShouldIgnoreType(Type type, AuditorInfo info)
        {
            // Exclusions per action exist only when the component is registered; otherwise only
            // the global list applies. For example, a type absent from the global list but
            // excluded for this action is ignored only when auditing this action.
            var ignoredActionTypes = GetConfigurationForComponent(info.Component)?.GetExcludedTypesForAction(info.Action);
            return ignoredActionTypes == null
                ? IgnoredTypes.Contains(type)
                : IgnoredTypes.Union(ignoredActionTypes).Contains(type);
        }

        public bool HasFolderContext(AuditComponent component)
        {
            return FolderContextComponents.Contains(component);
        }

        public bool ShouldIgnoreFolderContext(string type)
        {
            // Matches on the simple type name, so types with the same name in different namespaces
            // are treated alike.
            return IgnoredFolderContextForTypes.Any(t => t.Name == type);
        }

        private static void Init()
        {
            if (_configured)
            {
                return;
            }

            lock (SyncRoot)
            {
                if (_configured)
                {
                    return;
                }
                LoadConfiguration();
                _configured = true;
            }
        }

        private static void IgnoreTypes(params Type[] types)
        {
            if (types.Any())
            {
                IgnoredTypes.AddRange(types);
            }
        }

        private static void SetFolderContextComponents(params AuditComponent[] components)
        {
            if (components.Any())
            {
                FolderContextComponents.AddRange(components);
            }
        }

        private static void IgnoreFolderContextForTypes(params Type[] types)
        {
            if (types.Any())
            {
                IgnoredFolderContextForTypes.AddRange(types);
            }
        }

        private static IAuditorComponentConfigurationBuilder ConfigureComponent(AuditComponent component)
        {
            var comp = new AuditorComponentConfigurator();
            ComponentsConfig.Add(component, comp);
            return comp;
        }

        private static IAuditorTypeConfigurationBuilder<T> ConfigureEntity<T>() where T : class
        {
            var type = typeof(T);
            var entity = new AuditorTypeConfigurator<T>();
            TypesConfig.Add(type, entity);
            return entity;
        }
    }
}
