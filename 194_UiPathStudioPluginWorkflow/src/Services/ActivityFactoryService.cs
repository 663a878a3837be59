using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The activities that packages register as made from a name (an asset, a queue, a process), by
    /// the group's key under which the shell drags that name onto the canvas: the key is the data id
    /// of each activity type so registered, which the activity loader records. A type that no
    /// package registered has no data ids.
    /// </summary>
    internal class ActivityFactoryService : IActivityFactoryService, IActivitiesByDataIdProvider
    {
        private readonly ConcurrentDictionary<Type, List<string>> _dataIds = new ConcurrentDictionary<Type, List<string>>();

        /// <summary>The activity type is the one that the factory makes (it is asked for one, with an empty name).</summary>
        public void Register(Func<string, Activity> factory, string displayName)
        {
            var activityType = factory?.Invoke(string.Empty)?.GetType();
            if (activityType == null || string.IsNullOrEmpty(displayName))
            {
                return;
            }

            var list = _dataIds.GetOrAdd(activityType, _ => new List<string>());
            lock (list)
            {
                if (!list.Contains(displayName))
                {
                    list.Add(displayName);
                }
            }
        }

        public List<string> GetActivityDataIds(Type activityType)
        {
            if (activityType == null || !_dataIds.TryGetValue(activityType, out var list))
            {
                return new List<string>();
            }

            lock (list)
            {
                return list.ToList();
            }
        }
    }
}
