/*
 * Converts a stored Quartz JobDataMap between BinaryFormatter bytes and JSON bytes, and rewrites
 * the job type name stored under the AbpJobType key on the way. ToJsonFormat reads binary data
 * through ArgsBinder, which maps legacy argument type names to current types, then swaps the
 * legacy job type name for the current assembly-qualified name. ToBinaryFormat does the reverse:
 * it reads JSON, restores the legacy job type name, and writes binary data through the same
 * binder. Both directions use the static type tables, so any job type missing from _jobTypeMap
 * cannot be converted either way.
 */
using Newtonsoft.Json;
using Quartz;
using Quartz.Simpl;
using Quartz.Spi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UiPath.Orchestrator.Core.BackgroundJobs.Process;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    public class QuartzJobDataMigrator
    {
        public const string JobTypeKey = "AbpJobType";
        public const string JobArgsKey = "AbpJobArgs";
        private const string OldAssemblyName = "UiPath.Core";

        private readonly BinaryFormatter _binaryFormatter;
        private readonly IObjectSerializer _jsonFormatter;
        /// <summary>
        /// Pairs legacy full type names with current job types. It is searched in both directions,
        /// and each direction takes the first entry that matches.
        /// </summary>
        private static readonly List<(string TypeName, Type Type)> _jobTypeMap = new List<(string TypeName, Type Type)>
        {
            ("UiPath.Core.BackgroundJobs.System.AggregateLicenseUsageStatsJob", typeof(AggregateLicenseUsageStatsJob)),
            ("UiPath.Core.BackgroundJobs.System.DetectNotRespondingRobotsJob", typeof(DetectNotRespondingRobotsJob)),
            ("UiPath.Core.BackgroundJobs.System.GenerateReportsJob", typeof(GenerateReportsJob)),
            ("UiPath.Core.BackgroundJobs.System.NotificationDistributerJob", typeof(NotificationDistributerJob)),
            ("UiPath.Core.BackgroundJobs.System.PurgeOldErrorLogsJob", typeof(PurgeOldErrorLogsJob)),
            ("UiPath.Core.BackgroundJobs.System.SendDailyAlertMailJob", typeof(SendDailyAlertMailJob)),
            ("UiPath.Core.BackgroundJobs.System.SendLicenseExpirationAlertMailJob", typeof(SendLicenseExpirationAlertMailJob)),
            ("UiPath.Core.BackgroundJobs.System.SendPeriodicErrorMailAsync", typeof(SendPeriodicErrorMailAsync)),
            ("UiPath.Core.BackgroundJobs.System.UpdateUncompletedItemsJob", typeof(UpdateUncompletedItemsJob)),
            ("UiPath.Core.BackgroundJobs.StartProcessJob", typeof(StartProcessJob)),
            ("UiPath.Core.BackgroundJobs.StopProcessJob", typeof(StopProcessJob)),
        };

        /// <summary>
        /// Used only when reading binary data. Two legacy names map to StartProcessJobArgs, so this
        /// table cannot be used to go back from a type to a single legacy name.
        /// </summary>
        private static readonly List<(string TypeName, Type Type)> _argTypeMap = new List<(string TypeName, Type Type)>
        {
            ("UiPath.Core.BackgroundJobs.Args.ScheduledStartProcessArgs", typeof(StartProcessJobArgs)),
            ("UiPath.Core.BackgroundJobs.StartProcessArgs", typeof(StartProcessJobArgs)),
            ("UiPath.Core.BackgroundJobs.StopProcessArgs", typeof(StopProcessJobArgs)),
            ("UiPath.Core.Enums.StopStrategy", typeof(StopStrategy)),
            ("UiPath.Core.Enums.StartStrategy", typeof(StartStrategy)),
            ("UiPath.Core.Enums.JobSource", typeof(JobSource)),
        };

        public QuartzJobDataMigrator()
        {
            // Setting the binder here means both Deserialize and Serialize route type resolution
            // through ArgsBinder.
            _binaryFormatter = new BinaryFormatter
            {
                Binder = new ArgsBinder()
            };

            _jsonFormatter = new JsonObjectSerializer();
            _jsonFormatter.Initialize();
        }

        public byte[] ToJsonFormat(byte[] data)
        {
            using var ms = new MemoryStream(data);
            var job = _binaryFormatter.Deserialize(ms);
            // Compares full names rather than Type identity, so a JobDataMap resolved from another
            // loaded assembly with the same full name is still accepted.
            if (job == null || job.GetType().FullName != typeof(JobDataMap).FullName)
            {
                throw new Exception("Serialized object was not a JobDataMap.");
            }

            var typeName = (job as JobDataMap)[JobTypeKey] as string ?? throw new Exception("Serialized object was not a string.");

            (job as JobDataMap)[JobTypeKey] = GetNewTypeName(typeName);

            return (byte[])_jsonFormatter.Serialize(job as JobDataMap);
        }

        public byte[] ToBinaryFormat(byte[] data)
        {
            var job = _jsonFormatter.DeSerialize<JobDataMap>(data) ?? throw new Exception("Serialized object was not a JobDataMap.");
            var typeName = job[JobTypeKey] as string ?? throw new Exception("Serialized object was not a string.");

            job[JobTypeKey] = GetOldTypeName(typeName);

            using var ms = new MemoryStream();

            _binaryFormatter.Serialize(ms, job);

            return ms.ToArray();
        }

        private static string GetNewTypeName(string typeName)
        {
            // The appended ", " stops one legacy name from matching a longer one that shares its
            // prefix. For example, "UiPath.Core.BackgroundJobs.StopProcessJob, UiPath.Core"
            // matches only the StopProcessJob entry.
            var mapEntry = _jobTypeMap.FirstOrDefault(x => typeName.StartsWith(x.TypeName + ", ", StringComparison.Ordinal));
            // FirstOrDefault on a value tuple returns a default tuple whose Type is null, which
            // signals that nothing matched.
            if (mapEntry.Type is null)
            {
                throw new KeyNotFoundException(typeName + " not found.");
            }

            return mapEntry.Type.AssemblyQualifiedName;
        }

        private static string GetOldTypeName(string typeName)
        {
            // This is an exact comparison with the full assembly-qualified name, including version
            // and culture, so the name must have been produced by the current build of that type.
            var mapEntry = _jobTypeMap.FirstOrDefault(x => x.Type.AssemblyQualifiedName == typeName);
            if (string.IsNullOrEmpty(mapEntry.TypeName))
            {
                throw new KeyNotFoundException(typeName + " not found.");
            }

            // For example, it yields "UiPath.Core.BackgroundJobs.StopProcessJob, UiPath.Core".
            return mapEntry.TypeName + ", " + OldAssemblyName;
        }

        private class ArgsBinder : SerializationBinder
        {
            /// <summary>
            /// Legacy argument and enum names are resolved while the assembly name is ignored. Any
            /// other name falls back to Type.GetType with the bare type name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) =>
                _argTypeMap.FirstOrDefault(x => x.TypeName == typeName).Type ?? Type.GetType(typeName);

            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                // Only job types are written under legacy names and the legacy assembly. For every
                // other type, null outputs leave the formatter's default naming in place.
                typeName = _jobTypeMap.FirstOrDefault(x => x.Type == serializedType).TypeName;

                if (!string.IsNullOrEmpty(typeName))
                {
                    assemblyName = OldAssemblyName;
                }
                else
                {
                    assemblyName = null;

                    typeName = null;
                }
            }
        }
    }
}
