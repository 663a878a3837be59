/*
 * Holds a cached asset value together with its creation time and cache strategy.
 */
using System;

namespace UiPath.Core.Activities
{
    internal class CacheAssetDto
    {
        public object AssetValue { get; set; }

        public DateTime DateCreated { get; set; }

        public CacheStrategyEnum CacheStrategy { get; set; }
    }
}
