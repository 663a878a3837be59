/*
 * Collects element matches for one target and its anchors, keyed by search step, and from them
 * picks one best match or sorts matches against a target area. Callers fill the store through Add
 * or AddRange, which writes into _matchesCache. When anchors exist, each write also rebuilds the
 * Anchor2Container for every combination of one step per element and flags it as updated.
 * Anchor2Service then resolves combined target and anchor matches from those containers, and its
 * results are mapped back to cached matches by exact region. Without anchors, choices come
 * straight from the target's cached scores and regions. Most public members run under a lock on
 * _matchesCache, and "similar" throughout means Region.Overlaps with a 0.9 factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Anchor2.ElementMatches
{
    /// <summary>
    /// Subclasses supply design-time rectangles, the search steps of each element, a per-step score
    /// tolerance, and whether a score of exactly 1 on a step marks a unique match.
    /// </summary>
    internal abstract class TargetMatchesContainer<T, TK>
        where TK : struct, IConvertible
    {
        private readonly IAnchor2Service _anchor2Service;
        /// <summary>
        /// Element, then search step, then matches. It is prebuilt for the target and every anchor
        /// with every step, so lookups for those keys never miss. An element not given to the
        /// constructor makes Add throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<T, Dictionary<TK, IReadOnlyCollection<IElementMatch>>> _matchesCache;
        /// <summary>
        /// The key holds one step per element, in order target then anchors. It is null when there
        /// are no anchors, and that null is what switches every method into no-anchor mode.
        /// </summary>
        private readonly Dictionary<TargetSearchStepsKey<TK>, Anchor2Container> _anchor2ContainerCache;
        /// <summary>
        /// Marks containers whose areas changed since GetBestMatchInternal last evaluated them.
        /// </summary>
        private readonly Dictionary<Anchor2Container, bool> _isContainerUpdatedCache;
        private readonly T _target;
        private readonly T[] _anchors;
        /// <summary>
        /// Once set, GetBestMatch returns it unchanged, even after later Add or RemoveMatches
        /// calls.
        /// </summary>
        private TargetElementMatches<T, TK> _bestMatch;

        public bool IsBestMatchIdentified => _bestMatch != null;

        protected TargetMatchesContainer(T target, IEnumerable<T> anchors)
        {
            _target = target;
            // A null anchor list becomes an empty array, which means no-anchor mode.
            _anchors = anchors?.ToArray() ?? Array.Empty<T>();
            _anchor2Service = new Anchor2Service();
            _matchesCache = GetEmptyCache();
            if (_anchors.Length > 0)
            {
                _anchor2ContainerCache = new Dictionary<TargetSearchStepsKey<TK>, Anchor2Container>();
                _isContainerUpdatedCache = new Dictionary<Anchor2Container, bool>();
            }
        }

        protected abstract Rectangle GetDesignTimeRectangle(T target);

        protected abstract IEnumerable<TK> GetSearchSteps(T target);

        protected abstract double GetStepScoreThreshold(TK step);

        protected abstract bool IsScore1Unique(TK step);

        /// <summary>
        /// Replaces, rather than appends, the matches for the element and step, storing null as
        /// empty. The lock is reentrant, so calls from AddRange, which already holds it, do not
        /// deadlock.
        /// </summary>
        public void Add(ITargetStepMatches<T, TK> matches)
        {
            lock (_matchesCache)
            {
                _matchesCache[matches.Target][matches.Step] = matches.Matches?.ToArray() ?? Array.Empty<IElementMatch>();
                UpdateAnchor2Cache(matches);
            }
        }

        /// <summary>
        /// Holds the lock for the whole batch, so readers wait until it finishes. Cancellation is
        /// checked between items and keeps the items already added. If the token is cancelled
        /// before the task starts, nothing runs.
        /// </summary>
        public Task AddRange(ITargetStepMatches<T, TK>[] matches, CancellationToken token)
        {
            return Task.Run(() =>
            {
                lock (_matchesCache)
                {
                    foreach (var matchSet in matches)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        Add(matchSet);
                    }
                }
            }, token);
        }

        public void RemoveMatches(T target, TK step) => RemoveMatches(target, new[] { step });

        public void RemoveMatches(T target, IEnumerable<TK> steps)
        {
            lock (_matchesCache)
            {
                // Position in a key's Steps: 0 for the target, anchor index + 1 for an anchor.
                var index = 0;
                if (!target.Equals(_target))
                {
                    index = Array.IndexOf(_anchors, target) + 1;
                }

                foreach (var step in steps)
                {
                    // Emptied rather than removed, so lookups still succeed and
                    // CollectAllPossibleKeys skips this step through its Count > 0 filter.
                    _matchesCache[target][step] = Array.Empty<IElementMatch>();

                    if (_anchor2ContainerCache != null)
                    {
                        foreach (var pair in _anchor2ContainerCache)
                        {
                            // Every container whose key uses this step at this position has that
                            // element's areas cleared. The container stays in the cache and is
                            // flagged so the next best-match evaluation looks at it again.
                            if (pair.Key.Steps[index].Equals(step))
                            {
                                var container = pair.Value;
                                if (index == 0)
                                {
                                    container.Target.ClearMatches();
                                }
                                else
                                {
                                    container.Anchors[index - 1].ClearMatches();
                                }

                                _isContainerUpdatedCache[container] = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks twice: once without the lock for the cached result, and once inside it. A null
        /// result is not stored, so a later call computes again.
        /// </summary>
        public TargetElementMatches<T, TK> GetBestMatch()
        {
            if (_bestMatch != null)
            {
                return _bestMatch;
            }

            lock (_matchesCache)
            {
                if (_bestMatch == null)
                {
                    _bestMatch = GetBestMatchInternal();
                }

                return _bestMatch;
            }
        }

        /// <summary>
        /// Without anchors, each cached target match is wrapped with no anchor matches, ordered by
        /// priority and then score. With anchors, every container's service matches are mapped back
        /// through its key.
        /// </summary>
        public IEnumerable<TargetElementMatches<T, TK>> GetAllMatches()
        {
            IEnumerable<TargetElementMatches<T, TK>> result;
            lock (_matchesCache)
            {
                if (_anchor2ContainerCache == null)
                {
                    result = GetCachedMatches(_target)?.Select(a => new TargetElementMatches<T, TK>(a, null));
                }
                else
                {
                    var matches = new List<TargetElementMatches<T, TK>>();
                    foreach (var pair in _anchor2ContainerCache)
                    {
                        var container = pair.Value;
                        var anchor2Matches = _anchor2Service.GetMatches(container)?.ToArray();
                        if (anchor2Matches?.Length > 0)
                        {
                            matches.AddRange(anchor2Matches.Select(m => GetTargetElementMatches(m, pair.Key)));
                        }
                    }

                    result = matches;
                }

                // Materialised inside the lock so the lazy Select does not run after the lock is
                // released; null becomes empty.
                result = result?.ToArray() ?? Enumerable.Empty<TargetElementMatches<T, TK>>();
            }

            return result;
        }

        /// <summary>
        /// Runs on the thread pool under the lock and returns one entry per step group (no anchors)
        /// or per container key (anchors).
        /// </summary>
        public Task<IEnumerable<TargetSearchStepKeyMatch<T, TK>>> GetKeyMatchByTargetArea(Rectangle targetArea, CancellationToken token)
        {
            return Task.Run<IEnumerable<TargetSearchStepKeyMatch<T, TK>>>(() =>
            {
                lock (_matchesCache)
                {
                    if (_anchor2ContainerCache == null)
                    {
                        return GetKeyMatchByTargetAreaNoAnchors(targetArea);
                    }
                    else
                    {
                        return GetKeyMatchByTargetAreaWithAnchors(targetArea, token);
                    }
                }
            }, token);
        }

        /// <summary>
        /// Each target step is judged on its own. Unique means GetUnique found a match and it
        /// overlaps the area. Multiple means no unique match, but some match overlaps the area.
        /// Error covers the rest. Every match in the group is reported.
        /// </summary>
        private IEnumerable<TargetSearchStepKeyMatch<T, TK>> GetKeyMatchByTargetAreaNoAnchors(Rectangle targetArea)
        {
            var result = new List<TargetSearchStepKeyMatch<T, TK>>();
            var matchesBySearchStepKey = AsReadOnlyCollection(GetCachedMatches(_target)).GroupBy(c => c.SearchStep);
            foreach (var group in matchesBySearchStepKey)
            {
                var elementMatches = group.Select(g => new TargetElementMatches<T, TK>(g, null)).ToArray();
                var uniqueMatch = GetUnique(group);
                if (uniqueMatch == null)
                {
                    var status = group.Any(g => g.Region.Overlaps(targetArea, 0.9)) ? KeyMatchStatus.Multiple : KeyMatchStatus.Error;
                    result.Add(new TargetSearchStepKeyMatch<T, TK>(group.Key, status, matchesOnAnchorPaths: elementMatches));
                }
                else
                {
                    var status = uniqueMatch.Region.Overlaps(targetArea, 0.9) ? KeyMatchStatus.Unique : KeyMatchStatus.Error;
                    result.Add(new TargetSearchStepKeyMatch<T, TK>(group.Key, status, matchesOnAnchorPaths: elementMatches));
                }
            }

            return result;
        }

        /// <summary>
        /// Cancellation returns an empty result rather than a partial one.
        /// </summary>
        private IEnumerable<TargetSearchStepKeyMatch<T, TK>> GetKeyMatchByTargetAreaWithAnchors(Rectangle targetArea, CancellationToken token)
        {
            var result = new List<TargetSearchStepKeyMatch<T, TK>>();
            foreach (var pair in _anchor2ContainerCache)
            {
                if (token.IsCancellationRequested)
                {
                    return Enumerable.Empty<TargetSearchStepKeyMatch<T, TK>>();
                }

                var container = pair.Value;
                var anchor2Matches = _anchor2Service.GetMatches(container)?.ToArray();
                if (anchor2Matches == null || anchor2Matches.Length == 0)
                {
                    // The service found nothing for this step combination.
                    result.Add(new TargetSearchStepKeyMatch<T, TK>(pair.Key, KeyMatchStatus.NoMatches, null));
                    continue;
                }

                var matchesOnAnchorPath = GetTargetElementMatches(anchor2Matches, pair.Key);
                if (matchesOnAnchorPath != null)
                {
                    // GetTargetElementMatches resolved one match, so its target alone decides
                    // between Unique and Error.
                    var status = matchesOnAnchorPath.Target.Region.Overlaps(targetArea, 0.9) ? KeyMatchStatus.Unique : KeyMatchStatus.Error;
                    result.Add(new TargetSearchStepKeyMatch<T, TK>(pair.Key, status, new[] { matchesOnAnchorPath }));
                }
                else
                {
                    // The ambiguous case: Multiple if any service match lands on the area, and all
                    // mappable matches are reported.
                    var status = anchor2Matches.Any(m => m.Target.Region.Overlaps(targetArea, 0.9)) ? KeyMatchStatus.Multiple : KeyMatchStatus.Error;
                    var matches = anchor2Matches.Select(match => GetTargetElementMatches(match, pair.Key))
                                                .Where(m => m != null)
                                                .ToArray();
                    result.Add(new TargetSearchStepKeyMatch<T, TK>(pair.Key, status, matches));
                }
            }

            return result;
        }

        /// <summary>
        /// In anchor mode, only flagged containers are evaluated, and the scan stops at the first
        /// that resolves. Containers after it keep their flag for the next call.
        /// </summary>
        private TargetElementMatches<T, TK> GetBestMatchInternal()
        {
            lock (_matchesCache)
            {
                if (_anchor2ContainerCache == null)
                {
                    var cachedMatches = GetCachedMatches(_target);
                    var unique = GetUnique(AsReadOnlyCollection(cachedMatches));
                    return unique == null ? null : new TargetElementMatches<T, TK>(unique, null);
                }

                foreach (var pair in _anchor2ContainerCache)
                {
                    var container = pair.Value;
                    if (_isContainerUpdatedCache.TryGetValue(container, out var isNewMatchSet) && isNewMatchSet)
                    {
                        // Cleared before evaluation, so a container that yields null is skipped on
                        // later calls until new data flags it again.
                        _isContainerUpdatedCache[container] = false;

                        var key = pair.Key;
                        var matches = GetBestMatchByKey(key, container);
                        if (matches != null)
                        {
                            return matches;
                        }
                    }
                }

                return null;
            }
        }

        private TargetElementMatches<T, TK> GetBestMatchByKey(TargetSearchStepsKey<TK> key, Anchor2Container container)
        {
            var anchor2Matches = _anchor2Service.GetMatches(container)?.ToArray();
            return anchor2Matches == null || anchor2Matches.Length == 0 ? null : GetTargetElementMatches(anchor2Matches, key);
        }

        /// <summary>
        /// For every key that uses the new step at the added element's position, combined with any
        /// non-empty step of each other element, this creates the container if needed and reloads
        /// all its areas. Example: target steps A (non-empty) and B (empty), and Add(anchor, Y)
        /// touches only key [A, Y].
        /// </summary>
        private void UpdateAnchor2Cache(ITargetStepMatches<T, TK> stepMatches)
        {
            if (_anchor2ContainerCache == null)
            {
                return;
            }

            var targetAndanchors = GetTargetAndAnchors().ToArray();
            CollectAllPossibleKeys(stepMatches, targetAndanchors, 0, new TK[_anchors.Length + 1], key =>
            {
                if (!_anchor2ContainerCache.TryGetValue(key, out var container))
                {
                    // Always called with _target here, and anchors exist in this mode, so a
                    // container is built.
                    container = GetContainer(_target);
                    _anchor2ContainerCache[key] = container;
                }

                _isContainerUpdatedCache[container] = true;

                var index = 0;
                // Index 0 of Steps maps to the target, and index i to anchor i - 1, matching the
                // order of targetAndanchors.
                foreach (var step in key.Steps)
                {
                    var t = targetAndanchors[index];
                    var areas = _matchesCache[t][step].Select(m => new Area(m.Region, m.Score));
                    if (t.Equals(_target))
                    {
                        container.Target.SetMatches(areas);
                    }
                    else
                    {
                        container.Anchors[index - 1].SetMatches(areas);
                    }

                    index++;
                }
            });
        }

        /// <summary>
        /// Recursive cartesian product over elements. The shared steps array is overwritten
        /// position by position as the recursion backtracks. The element that was just added
        /// contributes only its new step. If any other element has no non-empty step, no key is
        /// produced.
        /// </summary>
        private void CollectAllPossibleKeys(ITargetStepMatches<T, TK> matches, T[] targets, int index, TK[] steps, Action<TargetSearchStepsKey<TK>> keyCollector)
        {
            if (index == targets.Length)
            {
                keyCollector(new TargetSearchStepsKey<TK>(steps));
                return;
            }

            var t = targets[index];
            if (matches.Target.Equals(t))
            {
                steps[index] = matches.Step;
                CollectAllPossibleKeys(matches, targets, index + 1, steps, keyCollector);
            }
            else
            {
                foreach (var pair in _matchesCache[t].Where(v => v.Value.Count > 0))
                {
                    steps[index] = pair.Key;
                    CollectAllPossibleKeys(matches, targets, index + 1, steps, keyCollector);
                }
            }
        }

        /// <summary>
        /// Reduces several service matches to one. No mapped match gives null, and a single one is
        /// returned as is. Otherwise the first is returned when every target overlaps it. If not,
        /// GetUnique picks among the targets, and the element match carrying that target is
        /// returned.
        /// </summary>
        private TargetElementMatches<T, TK> GetTargetElementMatches(IReadOnlyCollection<Anchor2Match> anchor2Matches, TargetSearchStepsKey<TK> key)
        {
            var elementMatches = anchor2Matches.Select(match => GetTargetElementMatches(match, key))
                                               .Where(m => m != null)
                                               .ToArray();
            if (elementMatches.Length == 0)
            {
                return null;
            }

            if (elementMatches.Length == 1)
            {
                return elementMatches[0];
            }

            // ambiguous element match, all target matches must be at the similar area
            var refMatch = elementMatches[0];
            if (elementMatches.All(m => IsSimilar(m.Target, refMatch.Target)))
            {
                return refMatch;
            }

            var targetMatch = GetUnique(elementMatches.Select(m => m.Target));
            return targetMatch == null ? null : elementMatches.FirstOrDefault(m => m.Target == targetMatch);
        }

        /// <summary>
        /// Maps a service match back to cached matches by exact region equality. It uses
        /// key.Steps[0] for the target and key.Steps[i + 1] for anchor i, and relies on
        /// match.Anchors following the same order as _anchors. On equal regions, the highest score
        /// wins. It returns null if any element fails to map.
        /// </summary>
        private TargetElementMatches<T, TK> GetTargetElementMatches(Anchor2Match match, TargetSearchStepsKey<TK> key)
        {
            var targetArea = match.Target.Region;
            var target = GetCachedMatchesBySearchStep(_target, key.Steps[0]).FirstOrDefault(em => em.ElementMatch.Region == targetArea);
            if (target == null)
            {
                return null;
            }

            var list = new List<TargetElementMatch<T, TK>>();
            for (var i = 0; i < _anchors.Length; i++)
            {
                var anchor = _anchors[i];
                var areaRegion = match.Anchors[i].Region;
                var anchorMatch = GetCachedMatchesBySearchStep(anchor, key.Steps[i + 1])
                                                                            .FirstOrDefault(em => em.ElementMatch.Region == areaRegion);
                if (anchorMatch == null)
                {
                    return null;
                }

                list.Add(new TargetElementMatch<T, TK>(anchor, anchorMatch.SearchStep, anchorMatch.ElementMatch));
            }

            return new TargetElementMatches<T, TK>(target, list);
        }

        /// <summary>
        /// Sorted by score, highest first, so FirstOrDefault prefers the best-scoring match with a
        /// given region.
        /// </summary>
        private IEnumerable<TargetElementMatch<T, TK>> GetCachedMatchesBySearchStep(T target, TK step)
        {
            return _matchesCache[target][step].Select(em => new TargetElementMatch<T, TK>(target, step, em))
                                              .OrderByDescending(e => e.ElementMatch.Score)
                                              .ToArray();
        }

        /// <summary>
        /// Flattens all steps and sorts by priority and then score, highest first. GetUnique treats
        /// the first element of this order as its reference match.
        /// </summary>
        private IEnumerable<TargetElementMatch<T, TK>> GetCachedMatches(T target)
        {
            return _matchesCache[target].SelectMany(p => p.Value.Select(em => new TargetElementMatch<T, TK>(target, p.Key, em)))
                                        .OrderByDescending(e => e.ElementMatch.Priority)
                                        .ThenByDescending(e => e.ElementMatch.Score)
                                        .ToArray();
        }

        private Dictionary<T, Dictionary<TK, IReadOnlyCollection<IElementMatch>>> GetEmptyCache()
        {
            var dict = new Dictionary<T, Dictionary<TK, IReadOnlyCollection<IElementMatch>>>();
            foreach (var t in GetTargetAndAnchors())
            {
                dict[t] = new Dictionary<TK, IReadOnlyCollection<IElementMatch>>();
                foreach (var step in GetSearchSteps(t))
                {
                    dict[t][step] = Array.Empty<IElementMatch>();
                }
            }

            return dict;
        }

        private IEnumerable<T> GetTargetAndAnchors()
        {
            yield return _target;
            foreach (var anchor in _anchors)
            {
                yield return anchor;
            }
        }

        /// <summary>
        /// Returns null for any element other than _target or when there are no anchors. Every
        /// anchor is marked Required, and all rectangles come from design time.
        /// </summary>
        private Anchor2Container GetContainer(T target)
        {
            T[] anchors;
            if (_target.Equals(target))
            {
                anchors = _anchors;
            }
            else
            {
                anchors = null;
            }

            if (anchors == null || anchors.Length == 0)
            {
                return null;
            }

            return new Anchor2Container
            {
                Version = Anchor2Version.V2,
                Target = new TargetInfo(GetDesignTimeRectangle(target)),
                Anchors = anchors.Select(a => new AnchorInfo(GetDesignTimeRectangle(a), AnchorType.Required)).ToArray()
            };
        }

        /// <summary>
        /// Example: tolerance 0.05 and best score 0.93 accept scores from 0.88 to 0.98 inclusive.
        /// </summary>
        private bool IsScoreInInternal(TargetElementMatch<T, TK> match, double refScore)
        {
            var delta = GetStepScoreThreshold(match.SearchStep);
            return IsInInterval(match.Score, refScore - delta, refScore + delta);
        }

        /// <summary>
        /// Tries in order: score exactly 1 on steps where that is unique; scores within the step
        /// tolerance of the maximum; all matches similar to the first. Each tier succeeds only if
        /// every match it admits overlaps the first one admitted. If nothing succeeds and all
        /// matches share one step, the result is ambiguous and null. Otherwise each step group is
        /// retried alone, and the first group that resolves wins.
        /// </summary>
        private TargetElementMatch<T, TK> GetUnique(IEnumerable<TargetElementMatch<T, TK>> matches)
        {
            var array = AsReadOnlyCollection(matches);
            if (array == null || array.Count == 0)
            {
                return null;
            }

            var uniqueMatch = GetUnique(array, m => IsScore1Unique(m.SearchStep) && IsEqual(m.Score, 1));
            if (uniqueMatch != null)
            {
                return uniqueMatch;
            }

            var maxScore = array.Max(m => m.Score);
            uniqueMatch = GetUnique(array, m => IsScoreInInternal(m, maxScore));
            if (uniqueMatch != null)
            {
                return uniqueMatch;
            }

            var refMatch = array.First();
            if (array.All(a => IsSimilar(refMatch, a)))
            {
                return refMatch;
            }

            // matches are multiple
            if (array.All(m => m.SearchStep.Equals(refMatch.SearchStep)))
            {
                return null;
            }

            foreach (var group in array.GroupBy(c => c.SearchStep))
            {
                // A group holds a single step, so this recursion ends by the same-step check at
                // the latest.
                var match = GetUnique(group);
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// The first match satisfying the predicate is the reference. It is unique only if every
        /// other satisfying match is similar to it.
        /// </summary>
        private static TargetElementMatch<T, TK> GetUnique(IReadOnlyCollection<TargetElementMatch<T, TK>> matches, Func<TargetElementMatch<T, TK>, bool> predicate)
        {
            var refMatch = matches.FirstOrDefault(predicate);
            if (refMatch == null)
            {
                return null;
            }

            return matches.Where(predicate).All(a => IsSimilar(refMatch, a)) ? refMatch : null;
        }

        /// <summary>
        /// Existing collections pass through unchanged. Anything else is copied once so later
        /// Count, Max and All calls do not re-enumerate a lazy query.
        /// </summary>
        private static IReadOnlyCollection<TEnum> AsReadOnlyCollection<TEnum>(IEnumerable<TEnum> enumerable)
        {
            if (enumerable == null)
            {
                return null;
            }

            if (enumerable is IReadOnlyCollection<TEnum> readOnly)
            {
                return readOnly;
            }

            return enumerable.ToArray();
        }

        private static bool IsSimilar(TargetElementMatch<T, TK> match1, TargetElementMatch<T, TK> match2)
        {
            return match1.Region.Overlaps(match2.Region, 0.9);
        }

        private static bool IsInInterval(double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        /// <summary>
        /// double.Epsilon is the smallest positive double, so in practice this is an exact equality
        /// test.
        /// </summary>
        private static bool IsEqual(double d1, double d2)
        {
            return Math.Abs(d1 - d2) <= double.Epsilon;
        }
    }
}
