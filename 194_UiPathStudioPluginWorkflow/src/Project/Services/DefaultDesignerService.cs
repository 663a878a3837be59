using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    /// <summary>
    /// The designers that the activity types bring before the packages' metadata registrations run:
    /// the activities' registration hands each activity type here first, and the designer attribute
    /// that the type has at that point is kept as its original designer (the icon finder reads the
    /// designer's icon from it). The metadata of this version names no designer of its own, so the
    /// type keeps the designer it declares.
    /// </summary>
    internal class DefaultDesignerService : IDefaultDesignerService
    {
        private readonly ConcurrentDictionary<Type, DesignerAttribute> _originalDesigners = new ConcurrentDictionary<Type, DesignerAttribute>();

        /// <summary>The first registration of a type wins: a later one finds the designer that metadata may have replaced.</summary>
        public void RegisterDesigner(Type activityType, ActivityInformation activityInfo)
        {
            if (activityType == null)
            {
                return;
            }

            _originalDesigners.GetOrAdd(activityType, ReadDesigner);
        }

        /// <summary>A type never registered gives the designer it has now.</summary>
        public DesignerAttribute GetOriginalDesigner(Type activityType)
        {
            if (activityType == null)
            {
                return null;
            }

            return _originalDesigners.TryGetValue(activityType, out var designer) ? designer : ReadDesigner(activityType);
        }

        private static DesignerAttribute ReadDesigner(Type activityType)
            => TypeDescriptor.GetAttributes(activityType)[typeof(DesignerAttribute)] as DesignerAttribute;
    }
}
