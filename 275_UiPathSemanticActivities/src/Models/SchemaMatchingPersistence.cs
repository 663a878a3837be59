/*
 * Saved form of a matching, holding source and target key lists plus per-element mappings, with
 * comparisons against another saved matching. Each comparison first runs EnsureCache on both
 * objects. That lowercases the keys once and builds sets, hashes and fully-mapped flags from them.
 * The cache is built once and never refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Models;

// This class is only used for saving and loading.
internal class SchemaMatchingPersistence
{
    /// <summary>
    /// Guards the one-time build; the fields below are all filled together in EnsureCache.
    /// </summary>
    private bool _isCached;
    private int? _sourceKeysHash;
    private int? _targetKeysHash;
    private string[] _sourceKeys;
    private string[] _targetKeys;
    private ISet<string> _sourceKeysSet;
    private ISet<string> _targetKeysSet;
    private bool _isTargetFullyMapped;
    private bool _isSourceFullyMapped;

    public SchemaMatchingElementPersistence[] Mappings { get; init; } = Array.Empty<SchemaMatchingElementPersistence>();

    public string[] SourceKeys { get; init; }

    public string[] TargetKeys { get; init; }
    
    [JsonIgnore]
    public DetectionTypeDataPair DetectionData { get; set; }

    public List<DetectionTypeDataPair> DetectionTypePairs { get; set; }
    
    public bool SameSchemasByKeys(SchemaMatchingPersistence persistence) => IsSameSourceByKeys(persistence) && IsSameTargetByKeys(persistence);

    public bool IsSameSourceByKeys(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        // The hash and length comparisons reject most mismatches cheaply, before each lowercase
        // key is looked up in the other object's set.
        return _sourceKeysHash == persistence._sourceKeysHash && _sourceKeys.Length == persistence._sourceKeys.Length && _sourceKeys.All(persistence._sourceKeysSet.Contains);
    }

    public bool IsSameTargetByKeys(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        return _targetKeysHash == persistence._targetKeysHash && _targetKeys.Length == persistence._targetKeys.Length && _targetKeys.All(persistence._targetKeysSet.Contains); 
    }

    public bool IsSourceSubsetOf(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        // Ignores order and counts: own source keys [a,b] are a subset of the other's [b,a,c].
        return _sourceKeys.All((s) => persistence._sourceKeysSet.Contains(s));
    }

    public bool IsTargetSubsetOf(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        return _targetKeys.All((s) => persistence._targetKeysSet.Contains(s));
    }

    public double GetSourceKeysSimilarityScore(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        // The score is the number of shared keys divided by the shorter list's length. Example:
        // this {a,b,c} and other {a,b,d,e} give 2 / min(3,4) ≈ 0.67. An empty side gives 0.
        var count = persistence._sourceKeys.Count(_sourceKeysSet.Contains);
        var min = Math.Min(_sourceKeys.Length, persistence._sourceKeys.Length);
        
        if (min == 0)
        {
            return 0;
        }
        
        return (double)count / (double)min;
    }

    public double GetTargetKeysSimilarityScore(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        
        // Same ratio as the source score, but each key is found by a case-insensitive linear scan
        // of the set rather than a hashed lookup.
        var count = persistence._targetKeys.Count((s) => _targetKeysSet.Contains(s, StringComparison.InvariantCultureIgnoreCase));
        var min = Math.Min(_targetKeys.Length, persistence._targetKeys.Length);

        if (min == 0)
        {
            return 0;
        }
        
        return (double)count / (double)min;
    }

    public int GetSchemaSameKeysCount(SchemaMatchingPersistence persistence)
    {
        EnsureCache(persistence);
        // Adds the other object's target keys and source keys that are found here; repeated keys
        // in the other lists count each time.
        return persistence._targetKeys.Count(_targetKeysSet.Contains) + persistence._sourceKeys.Count(_sourceKeysSet.Contains);
    }

    public bool IsTargetFullyMapped()
    {
        EnsureCache();
        return _isTargetFullyMapped;
    }

    public bool IsSourceFullyMapped()
    {
        EnsureCache();
        return _isSourceFullyMapped;
    }

    private void EnsureCache(SchemaMatchingPersistence other)
    {
        EnsureCache();
        // A null other is skipped here, but the public callers then read its fields, which throws
        // NullReferenceException.
        other?.EnsureCache();
    }

    private void EnsureCache()
    {
        if (_isCached)
        {
            return;
        }

        _isCached = true;
        // Null key lists become empty arrays, and the keys are lowercased so all comparisons
        // ignore case; null entries stay null.
        _sourceKeys = SourceKeys?.Select(s => s?.ToLowerInvariant())?.ToArray() ?? Array.Empty<string>(); 
        _targetKeys = TargetKeys?.Select(s => s?.ToLowerInvariant())?.ToArray() ?? Array.Empty<string>();
        _sourceKeysSet = _sourceKeys.ToSet();
        _targetKeysSet = _targetKeys.ToSet();
        _sourceKeysHash = _sourceKeys.GetStringArrayHashCode();
        _targetKeysHash = _targetKeys.GetStringArrayHashCode();
        // Mapping keys are lowercased too, so the fully-mapped checks compare like with like.
        ISet<string> presetTargetSet = Mappings.Select(m => m.TargetKey?.ToLowerInvariant()).ToSet();
        ISet<string> presetSourceSet = Mappings.Select(s => s.SourceKey?.ToLowerInvariant()).ToSet();
        
        // A side counts as fully mapped when each of its keys appears in some mapping; an empty
        // key list is always fully mapped.
        _isTargetFullyMapped = _targetKeys.All(presetTargetSet.Contains);
        _isSourceFullyMapped = _sourceKeys.All(presetSourceSet.Contains);
    }
}
