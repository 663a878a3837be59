/*
 * Base for mobile activities that act on a UI target. At design time, CacheMetadata swaps an
 * object-library reference for the concrete target and reports a validation error when a required
 * target is missing. At run time, GetRuntimeContext applies property settings and then resolves
 * placeholders in the target and anchor selectors. It then gathers delays, timeout, device
 * session, Studio settings and telemetry into one RuntimeContext. The class also reports object
 * references and content for the object library, and tags telemetry with the target.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using UiPath.Activities.Contracts;
using UiPath.MobileAutomation.Activities.Attributes;
using UiPath.MobileAutomation.Activities.Extensions;
using UiPath.MobileAutomation.Activities.Runtime;
using UiPath.MobileAutomation.Attributes;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Contracts.Actions;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Actions;
using UiPath.MobileAutomation.Models.RecordedActions;
using UiPath.MobileAutomation.Properties;
using UiPath.MobileAutomation.Selectors;
using UiPath.MobileAutomation.Telemetry;
using UiPath.MobileAutomation.Telemetry.Operations;
using UiPath.Platform.ObjectLibrary;
using UiPath.Shared.Activities;
using UiPath.Shared.Contracts;
using UiPath.Shared.ObjectLibrary;

namespace UiPath.MobileAutomation.Activities
{
    public abstract class TargetBase : BaseActivityWithDelays, ITargetBase, IHasObjectReferences
    {
        /// <summary>
        /// Snapshot of the unresolved selectors, taken from the target the snapshot was built from.
        /// </summary>
        private TargetSelectors _originalTargetSelectors;
        /// <summary>
        /// Unresolved anchor selectors, matched to Target.Anchors by position.
        /// </summary>
        private IList<TargetSelectors> _originalAnchors;
        
        protected virtual bool IsTargetRequired => true;
        
        [LocalizedCategory(nameof(UiPath_MobileAutomation.CategoryCommon))]
        [LocalizedDisplayName(nameof(UiPath_MobileAutomation.PropertyTimeout))]
        [LocalizedDescription(nameof(UiPath_MobileAutomation.PropertyTimeoutDescription))]
        [ArgumentSetting("Generic", "Timeout", 30d)]
        [DefaultValue(30d)]
        public InArgument<double> Timeout { get; set; }

        protected TargetBase() : this(null) { }

        protected TargetBase(IServiceResolver serviceResolver) : base(serviceResolver)
        {
        }
        
        [Browsable(false)]
        [DefaultValue(default(string))]
        public virtual ITarget Target { get; set; }

        /// <summary>
        /// Selectors are overwritten in place with resolved text, so each run resolves again from
        /// the saved originals. Resolving the current values would find no placeholders left after
        /// the first run.
        /// </summary>
        protected virtual void ResolveSelectors(ActivityContext ctx)
        {
            if (Target is not null)
            {
                // A new snapshot is taken only for a different target instance, so later runs of
                // the same instance keep the first, unresolved text.
                if (_originalTargetSelectors is null || !ReferenceEquals(_originalTargetSelectors.SourceTarget, Target))
                {
                    _originalTargetSelectors = new()
                    {
                        SourceTarget = Target,
                        FullSelector = Target?.FullSelector,
                        FuzzySelector = Target?.FuzzySelector
                    };

                    // The anchor snapshot is replaced only when the target has anchors. Its order
                    // must match Target.Anchors, because the loop below indexes it by position.
                    if (Target.Anchors is not null && Target.Anchors.Any())
                    {
                        _originalAnchors = Target.Anchors.Select(anchor => new TargetSelectors
                        {
                            FullSelector = anchor.FullSelector,
                            FuzzySelector = anchor.FuzzySelector
                        }).ToList();
                    }
                }
            }

            var value = new RuntimePlaceholderResolver(ctx);

            if (Target?.FullSelector is not null)
            {
                // When the resolver returns null, the original text is restored.
                Target.FullSelector = value.ResolveProperties(_originalTargetSelectors.FullSelector, out _) ??
                                      _originalTargetSelectors.FullSelector;
            }

            if (Target?.FuzzySelector is not null)
            {
                Target.FuzzySelector = value.ResolveProperties(_originalTargetSelectors.FuzzySelector, out _) ??
                                       _originalTargetSelectors.FuzzySelector;
            }

            if (Target?.Anchors is not null && Target.Anchors.Any())
            {
                // For example, the anchor at index 1 is resolved from the selectors saved at
                // _originalAnchors[1].
                foreach (var (anchor, index) in Target.Anchors.Select((anchor, index) => (anchor, index)))
                {
                    if (anchor.FullSelector is not null)
                    {
                        anchor.FullSelector = value.ResolveProperties(_originalAnchors[index].FullSelector, out _) ??
                                              _originalAnchors[index].FullSelector;
                    }

                    if (anchor.FuzzySelector is not null)
                    {
                        anchor.FuzzySelector = value.ResolveProperties(_originalAnchors[index].FuzzySelector, out _) ??
                                               _originalAnchors[index].FuzzySelector;
                    }
                }
            }
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            if (Target is not null)
            {
                // An object-library reference is replaced by the target it resolves to before
                // validation runs.
                Target = Resolve(Target);
            }
            
            base.CacheMetadata(metadata);

            // Subclasses can override IsTargetRequired to allow an empty target.
            if (IsTargetRequired && Target is null)
            {
                metadata.AddValidationError(UiPath_MobileAutomation.TargetEmptyValidationMessage);
            }
        }

        /// <summary>
        /// The given target is returned unchanged when the resolver yields nothing or a non-ITarget
        /// result.
        /// </summary>
        internal static ITarget Resolve(ITarget target) => ObjectResolver.Resolve(target as IObjectReference) as ITarget ?? target;

        protected override IRuntimeContext GetRuntimeContext(AsyncCodeActivityContext context)
        {
            // Property settings are applied before the selectors are resolved and the timeout is
            // read.
            context.ApplyPropertySettings(this);
            ResolveSelectors(context);
            
            // Without a workflow runtime or Studio settings, highlighting and debug mode are both
            // off.
            var settings = context?.GetWorkflowRuntime()?.StudioSettings;
            return new RuntimeContext
            {
                DelayBefore = DelayBefore.GetAsMilliseconds(context),
                DelayAfter = DelayAfter.GetAsMilliseconds(context),
                Timeout = Timeout.GetAsMilliseconds(context),
                DeviceService = MobileDeviceConnection.GetSessionData(context),
                IsHighlightEnabled = settings?.HighlightElements ?? false,
                IsDebugMode = settings?.DebugMode ?? false,
                TelemetryService = MobileDeviceConnection.GetTelemetryService(context)
            };
        }

        protected override OperationData<RuntimeData> GetTrackingOperationData(AsyncCodeActivityContext context)
        {
            // The operation name is "Mbl." plus the concrete type name, so a subclass named Tap
            // reports "Mbl.Tap".
            return (new TargetOperationData<RuntimeData>("Mbl." + GetType().Name)
                .FromRuntime()
                .WithConnection(MobileDeviceConnection.GetConnectionModel(context)) as TargetOperationData<RuntimeData>)
                .WithTargetInfo(Target);
        }

        /// <summary>
        /// Returns an empty list, or a list holding only the target's reference.
        /// </summary>
        public virtual IReadOnlyList<string> GetObjectReferences() =>
            string.IsNullOrEmpty(Target?.Reference) ? new List<string>() : new List<string> { Target.Reference };

        /// <summary>
        /// Falls back to the BaseTarget content name when Target is null or is not an object
        /// reference.
        /// </summary>
        public virtual IReadOnlyList<string> GetSupportedContent() => new[]
        {
            (Target as IObjectReference)?.GetSerializationInfo().DataContentName ??
            BaseTarget.SerializationInfo.DataContentName
        };

        /// <summary>
        /// Returns false when Target is not a BaseTarget.
        /// </summary>
        public virtual bool HasContent() => (Target as BaseTarget)?.HasContent() ?? false;

        /// <summary>
        /// Returns null when the recorded action carries no target model of type T.
        /// </summary>
        protected static T ConvertTargetModel<T>(RecordedActionModel recordedActionModel) where T : TargetModel =>
            recordedActionModel is RecordedActionWithTargetModel<T> recordedActionWithTarget
                ? recordedActionWithTarget.TargetModel
                : default;

        /// <summary>
        /// Explicit interface member that forwards to the activity's own DisplayName.
        /// </summary>
        string ITargetBase.DisplayName
        {
            get => DisplayName;
            set => DisplayName = value;
        }

        private class TargetSelectors
        {
            public ITarget SourceTarget { get; set; }
            public string FullSelector { get; set; }
            public string FuzzySelector { get; set; }
        }
    }
}
