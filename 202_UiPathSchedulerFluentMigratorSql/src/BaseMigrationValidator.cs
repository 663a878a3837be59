/*
 * Verifies that a migrations assembly holds a concrete, attributed implementation of each expected
 * generic migration base for one entity type, with migration versions in the same order as the
 * expected list. It scans every class, records the matches with their versions and sorts them by
 * version. It then walks the expected list position by position and throws an Exception naming the
 * first missing or misplaced migration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FluentMigrator;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public static class BaseMigrationValidator
    {
        /// <summary>
        /// One match: the open generic base it derives from, the concrete class, and the version
        /// from its Migration attribute.
        /// </summary>
        class MigrationImpl
        {
            public Type BaseType { get; set; }
            public Type ImplType { get; set; }
            public long MigrationVersion { get; set; }
        }

        internal static void Validate<TTask>(
            Type[] _expectedMigrationTypes,
            Assembly migrationsAssembly)
        {
            List<MigrationImpl> foundMigrations = new List<MigrationImpl>();
            foreach (var type in migrationsAssembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract)
                {
                    foreach (var migrationExpectedType in _expectedMigrationTypes)
                    {
                        var migrationType = type
                            .GetTypeMatchInClassHierarchy(
                                bt => bt.IsGenericType &&
                                    bt.GetGenericTypeDefinition() == migrationExpectedType);

                        if (migrationType != null)
                        {
                            // A match for another entity type is skipped, so migrations of several
                            // entity types can share one assembly. A match for TTask without a
                            // Migration attribute is an error instead.
                            if (migrationType
                                .GetGenericArguments()[0] != typeof(TTask))
                                continue;

                            var migrationAttr = type
                                .GetCustomAttribute<MigrationAttribute>();
                            if (migrationAttr == null)
                            {
                                throw new Exception(
                                    $"Missing migrations attribute for {type.Name} ({typeof(TTask).Name})");
                            }

                            foundMigrations.Add(new MigrationImpl
                            {
                                BaseType = migrationExpectedType,
                                ImplType = type,
                                MigrationVersion = migrationAttr.Version
                            });
                        }
                    }
                }
            }

            foundMigrations.Sort(
                (m1, m2) => m1.MigrationVersion.CompareTo(m2.MigrationVersion));

            for (int i = 0; i < _expectedMigrationTypes.Length; i++)
            {
                var expectedMigrationType = _expectedMigrationTypes[i];
                int foundIdx = -1;
                // When fewer matches were found than expected, foundIdx stays -1 and the
                // missing-migration error fires.
                if (i < foundMigrations.Count)
                {
                    // Searching from position i works because positions before i already matched
                    // earlier expected types. For example, versions Create=1, Schedule=2, Dedup=3,
                    // Context=4 sort to Create, Schedule, Dedup, Context, so at i=1 Dedup is found
                    // at 2 and the out-of-order error reports expected 1, actual 2.
                    foundIdx = foundMigrations.FindIndex(
                        i,
                        _ => _.BaseType == expectedMigrationType);
                }

                if (foundIdx < 0)
                {
                    throw new Exception(
                        $"Missing migration implementation for {expectedMigrationType.Name} ({typeof(TTask).Name})");
                }

                if (i != foundIdx)
                {
                    throw new Exception(
                        $"Migration {foundMigrations[foundIdx].ImplType.Name} for {expectedMigrationType.Name} is out of order ({typeof(TTask).Name}). Expected position should be {i}, actual position is {foundIdx}");
                }
            }
        }
    }
}
