/*
 * Builds a process-wide audit map once, on first construction. For each audit component it records
 * which entity supplies the id and display name and which related entities are recorded. For each
 * entity type it records which properties are left out, and it lists types that are not audited at
 * all. The tables are static, so every instance reads the same data, and the lookup methods only
 * read what the constructor filled in. A component without an entry gives null, while a type
 * without an entry gets a default configurator built on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Auditing;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Notifications;
using Abp.Organizations;
using UiPath.Core.Audit.Interfaces;
using UiPath.Core.Enums;
using UiPath.Core.Model;
using UiPath.Core.Model.Assets;
using UiPath.Core.Model.License;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Queues;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Audit
{
    public class AuditorConfiguration : IAuditorConfiguration
    {
        /// <summary>
        /// Guards the one-time load so that two threads constructing instances at once do not both
        /// fill the tables.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<AuditComponent, IAuditorComponentConfigurator> ComponentsConfig = new Dictionary<AuditComponent, IAuditorComponentConfigurator>();
        private static readonly Dictionary<Type, IAuditorTypeConfigurator> TypesConfig = new Dictionary<Type, IAuditorTypeConfigurator>();
        private static readonly List<Type> IgnoredTypes = new List<Type>();
        private static bool _configured;

        public AuditorConfiguration()
        {
            // Once the tables are loaded, constructors return here without taking the lock.
            if (_configured) return;

            lock (SyncRoot)
            {
                // Checked again inside the lock because another thread may have finished loading
                // while this one waited; loading twice would make Dictionary.Add throw on the
                // duplicate keys.
                if (_configured) return;
                LoadConfiguration();
                _configured = true;
            }
        }

        private static void LoadConfiguration()
        {
            // Each component may be registered only once, since a second ConfigureComponent for
            // the same component throws ArgumentException from Dictionary.Add.
            ConfigureComponent(AuditComponent.Assets)
                .SetPrimaryEntity<UiAsset>(x => x.Id, x => x.Name);

            // Besides the environment's own id and name, its Robots collection is recorded,
            // keeping only each robot's Id and Name.
            ConfigureComponent(AuditComponent.Environments)
                .SetPrimaryEntity<UiEnvironment>(x => x.Id, x => x.Name)
                .IncludeRelationship<UiEnvironment, UiRobot>(e => e.Robots, cfg => cfg.IncludeProperties(x => x.Id, x => x.Name));

            ConfigureComponent(AuditComponent.Queues)
                .SetPrimaryEntity<UiQueueDefinition>(x => x.Id, x => x.Name);

            ConfigureComponent(AuditComponent.Robots)
                .SetPrimaryEntity<UiRobot>(x => x.Id, x => x.Name);

            ConfigureComponent(AuditComponent.Tenant)
                .SetPrimaryEntity<UiTenant>(x => x.Id, x => x.Name);

            ConfigureComponent(AuditComponent.Roles)
                .SetPrimaryEntity<Model.Authorization.Roles.UiRole>(x => x.Id, x => x.DisplayName);

            ConfigureComponent(AuditComponent.Schedules)
                .SetPrimaryEntity<UiProcessSchedule>(x => x.Id, x => x.Name)
                .IncludeRelationship<UiProcessSchedule, UiRobot>(s => s.ExecutorRobots, cfg => cfg.IncludeProperties(r => r.Id, r => r.Name));

            ConfigureComponent(AuditComponent.Users)
                .SetPrimaryEntity<UiUser>(x => x.Id, x => x.UserName);

            ConfigureComponent(AuditComponent.Processes)
                .SetPrimaryEntity<UiRelease>(x => x.Id, x => x.Name);

            ConfigureComponent(AuditComponent.Settings)
                .SetPrimaryEntity<Setting>(x => x.Id, x => x.Name);

            // The id comes from the comment entity but the display name comes from the queue
            // definition, so the two are set separately instead of through SetPrimaryEntity.
            ConfigureComponent(AuditComponent.Comments)
                .SetEntityId<UiQueueItemComment>(x => x.Id)
                .SetDisplayName<UiQueueDefinition>(x => x.Name);

            ConfigureComponent(AuditComponent.Units)
                .SetPrimaryEntity<OrganizationUnit>(x => x.Id, x => x.DisplayName);

            // The display name is read through the Release navigation, so a job is labelled by its
            // process name; the assigned robot is recorded with Id, Name and MachineName.
            ConfigureComponent(AuditComponent.Jobs)
                .SetPrimaryEntity<UiJob>(x => x.Id, x => x.Release.Name)
                .IncludeRelationship<UiJob, UiRobot>(j => j.Robot, cfg => cfg.IncludeProperties(x => x.Id, x => x.Name, x => x.MachineName));
            
            // The listed properties are dropped from the audited values for that entity type, and
            // a path may reach into a nested object, as Credential.Password does.
            ConfigureEntity<UiAssetValue>()
                .IgnoreProperties(x => x.Credential.Password);

            ConfigureEntity<UiUser>()
                .IgnoreProperties(x => x.SecurityStamp, x => x.Password);

            ConfigureEntity<UiRobot>()
                .IgnoreProperties(x => x.Key, x => x.LicenseKey);

            ConfigureEntity<UiJob>()
                .IgnoreProperties(x => x.Info, x => x.StartTime);

            // These types are skipped entirely, whatever component or type settings exist.
            IgnoreTypes(typeof(UiLicense), typeof(UiRobotLicense), typeof(UiRobotLicenseLog), typeof(UiRobotCredential),
                     //The following types belong to Abp
                     typeof(UserLoginAttempt), typeof(UserLogin), typeof(UserNotificationInfo), typeof(NotificationInfo),
                     typeof(UiQueueItem), typeof(UiQueueItemEvent), typeof(UiQueueProcessingRecord));
        }

        public IAuditorComponentConfigurator GetConfigurationForComponent(AuditComponent component)
        {
            // Returns null for a component that was never configured, so callers must check before
            // use.
            return !ComponentsConfig.TryGetValue(component, out var componentConfig) ? null : componentConfig;
        }

        public IAuditorTypeConfigurator GetConfigurationForType(Type type)
        {
            // A type with no registered entry gets a new default configurator on each call rather
            // than null.
            return !TypesConfig.TryGetValue(type, out var typeConfig) ?
                AuditorTypeConfigurator.Default(type) : typeConfig;
        }

        public bool ShouldIgnoreType(Type type)
        {
            // The match is on the exact type, so a subclass of a listed type is not in the list
            // and is not ignored.
            return IgnoredTypes.Contains(type);
        }

        private static void IgnoreTypes(params Type[] types)
        {
            // An empty argument list adds nothing.
            if (types.Any())
                IgnoredTypes.AddRange(types);
        }

        private static IAuditorComponentConfigurationBuilder ConfigureComponent(AuditComponent component)
        {
            var builder = new AuditorComponentConfigurator();
            // The builder is stored before the caller configures it, so the chained fluent calls
            // fill in the stored instance.
            ComponentsConfig.Add(component, builder);
            return builder;
        }

        private static IAuditorTypeConfigurationBuilder<T> ConfigureEntity<T>() where T : class
        {
            var type = typeof(T);
            var builder = new AuditorTypeConfigurator<T>();
            // As with components, the builder is stored first and filled by the chained calls, and
            // configuring the same type twice throws on Add.
            TypesConfig.Add(type, builder);
            return builder;
        }
    }
}
