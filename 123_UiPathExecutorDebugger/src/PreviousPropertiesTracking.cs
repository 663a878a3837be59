/*
 * Decides, from a stream of workflow tracking records, when to hand back the arguments and display
 * name of the last closed activity. The two public handlers share a container stack, a DisplayName
 * cache keyed by (InstanceId, ActivityId), one pending candidate and a trigger state that they
 * set, act on and then reset. A Closed record's arguments become the candidate. The candidate is
 * emitted, with its cached DisplayName merged in, when an activity is scheduled or its container
 * closes. It is dropped, yielding an empty result, when a Closed record comes from another
 * workflow instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Executor.Debugger.Locals.Models;
using UiPath.Executor.Debugger.Wrappers;

namespace UiPath.Executor.Debugger
{
    public class PreviousPropertiesTracking
    {
        /// <summary>
        /// The top is the container being tracked; it is pushed when a scheduling parent differs
        /// from it and popped when that container closes.
        /// </summary>
        private readonly Stack<(Guid InstanceId, string ActivityId)> _containerStack = new Stack<(Guid InstanceId, string ActivityId)>();
        /// <summary>
        /// Filled from Executing records; an entry is removed only when a candidate is promoted
        /// with consumeProperties true.
        /// </summary>
        private readonly Dictionary<(Guid InstanceId, string ActivityId), IEnumerable<LazyObjectDescription>> _propertiesCache = new Dictionary<(Guid InstanceId, string ActivityId), IEnumerable<LazyObjectDescription>>();

        /// <summary>
        /// Null while nothing is waiting to be emitted.
        /// </summary>
        private CandidateProperties _candidateProperties;
        /// <summary>
        /// Cleared by Reset, so it only carries a decision within one public call.
        /// </summary>
        private TriggerState _state;

        /// <summary>
        /// Returns true with the candidate's data, or false with null when no candidate was
        /// pending.
        /// </summary>
        public bool HandleScheduledRecord(IActivityScheduledRecord record, out IEnumerable<LazyObjectDescription> properties)
        {
            var activityId = record.GetActivtiyId();
            // An empty stack also counts as a new container, because IsCurrentContainer then
            // returns null.
            HandleContainerChanged(activityId);

            if (_state == TriggerState.ContainerBegin)
            {
                // The container gets an empty candidate only if none is pending, so the promotion
                // below yields an empty, non-null result and the call returns true.
                CreateContainerBeginProperties(activityId);
                _containerStack.Push(activityId);
                Reset();
            }

            var candidatePropertiesId = _candidateProperties?.ActivityId;
            // Passing false merges the cached DisplayName but leaves it in the cache.
            properties = PromoteCandidate(false);

            // If the pending candidate is the child being scheduled, its data is replaced by an
            // empty sequence.
            if (candidatePropertiesId.HasValue && candidatePropertiesId.Value == record.GetChildId())
            {
                properties = Enumerable.Empty<LazyObjectDescription>();
            }

            return properties != null;
        }

        public bool HandleTrackRecord(IActivityStateRecord record, Func<IEnumerable<LazyObjectDescription>> argumentsFactory, Func<IEnumerable<LazyObjectDescription>> propertiesFactory, out IEnumerable<LazyObjectDescription> properties)
        {
            properties = null;

            HandleActivityClosed(record);

            // A Closed record from another instance than the candidate discards the promoted data
            // and yields an empty result.
            if (_state == TriggerState.ActivityClosed && HandleWorkflowChanged(record))
            {
                properties = Enumerable.Empty<LazyObjectDescription>();
            }
            else if (_state == TriggerState.ContainerEnd)
            {
                // Closing the current container emits the candidate and removes its cache entry;
                // with no candidate this yields null and the call returns false.
                properties = PromoteCandidate(true);
            }

            // These run after the decision, so a Closed record's own arguments become the next
            // candidate instead of being emitted now.
            CacheProperties(record, propertiesFactory);
            SaveCandidate(record, argumentsFactory);

            Reset();

            return properties != null;
        }

        private void AppendProperties(bool removeFromCache = false)
        {            
            if (_candidateProperties == null)
            {
                return;
            }

            if (_propertiesCache.TryGetValue(_candidateProperties.ActivityId, out var properties))
            {
                if (removeFromCache)
                {
                    _propertiesCache.Remove(_candidateProperties.ActivityId);
                }

                _candidateProperties.Data = _candidateProperties.Data ?? Enumerable.Empty<LazyObjectDescription>();
                // Union drops duplicates by LazyObjectDescription equality; ToList fixes the
                // merged result so later reads do not rerun the query.
                _candidateProperties.Data = _candidateProperties.Data.Union(properties).ToList();
            }
        }

        private void CacheProperties(IActivityStateRecord record, Func<IEnumerable<LazyObjectDescription>> propertiesFactory)
        {
            if (record.State == "Executing")
            {
                // Only the "DisplayName" description is kept; a null factory result or no match
                // leaves the cache unchanged.
                var propertyDescription = propertiesFactory()?.FirstOrDefault(p => p.Name == "DisplayName");
                if (propertyDescription != null)
                {
                    _propertiesCache[record.GetActivtiyId()] = new[] { propertyDescription };
                }
            }
        }

        private void CreateContainerBeginProperties((Guid InstanceId, string ActivityId) containerId)
        {
            if (_candidateProperties == null)
            {
                _candidateProperties = new CandidateProperties { Data = Enumerable.Empty<LazyObjectDescription>(), ActivityId = containerId };
            }
        }

        private void HandleActivityClosed(IActivityStateRecord record)
        {
            if (_state == TriggerState.None && record.State == "Closed")
            {
                var activityId = record.GetActivtiyId();

                // With an empty stack this is null, so the record is treated as an ordinary closed
                // activity.
                if (IsCurrentContainer(activityId) == true)
                {
                    _state = TriggerState.ContainerEnd;
                    _containerStack.Pop();
                }
                else
                {
                    _state = TriggerState.ActivityClosed;
                }
            }
        }

        private void HandleContainerChanged((Guid InstanceId, string ActivityId) containerId)
        {
            if (IsCurrentContainer(containerId) != true)
            {
                _state = TriggerState.ContainerBegin;
            }
        }

        private bool HandleWorkflowChanged(IActivityStateRecord record)
        {
            if (_candidateProperties != null && record.InstanceId != _candidateProperties.ActivityId.InstanceId)
            {
                PromoteCandidate(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null means no container is tracked; callers compare with true, so null acts like false.
        /// </summary>
        private bool? IsCurrentContainer((Guid InstanceId, string ActivityId) containerId)
        {
            if (_containerStack.Count == 0)
            {
                return null;
            }
            var (instanceId, activityId) = _containerStack.Peek();
            return instanceId == containerId.InstanceId && activityId == containerId.ActivityId;
        }

        private IEnumerable<LazyObjectDescription> PromoteCandidate(bool consumeProperties)
        {
            AppendProperties(consumeProperties);

            var properties = _candidateProperties?.Data;
            _candidateProperties = null;

            return properties;
        }

        private void Reset()
        {
            _state = TriggerState.None;
        }

        private void SaveCandidate(IActivityStateRecord record, Func<IEnumerable<LazyObjectDescription>> argumentsFactory)
        {
            if (record.State == "Closed")
            {
                // Overwrites any pending candidate; a null factory result is turned into an empty
                // sequence by AppendProperties only if a cache entry exists.
                _candidateProperties = new CandidateProperties { Data = argumentsFactory(), ActivityId = record.GetActivtiyId() };
            }
        }

        private class CandidateProperties
        {
            public (Guid InstanceId, string ActivityId) ActivityId { get; set; }

            public IEnumerable<LazyObjectDescription> Data { get; set; }
        }

        private enum TriggerState
        {
            None,
            ContainerBegin,
            ContainerEnd,
            ActivityClosed
        }
    }
}
