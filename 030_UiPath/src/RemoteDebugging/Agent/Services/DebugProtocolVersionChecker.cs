/*
 * Picks the highest protocol version that appears in both the offered and the required lists, and
 * traces the choice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UiPath.RemoteDebugging.Agent.Services
{
    public class DebugProtocolVersionChecker : IDebugProtocolVersionChecker
    {
        public Version GetCompatibleVersion(IEnumerable<string> versions, IEnumerable<string> requiredVersions)
        {
            if (requiredVersions == null || versions == null)
            {
                return null;
            }

            // Intersect matches exact strings, so "1.0" and "1.0.0" do not match; for example,
            // available 1.0,2.1 and required 2.1,3.0 leave only 2.1.
            var supportedVersions = requiredVersions.Intersect(versions);

            var compatibleVersions = supportedVersions
                .Select(v => Version.Parse(v))
                .OrderByDescending(v => v);

            // Null when the lists share nothing; the query is lazy, so Version.Parse throws here
            // on a string that is not a version.
            var maxVersion = compatibleVersions.FirstOrDefault();

            Trace.TraceInformation($"Compatible protocol version {maxVersion} (available: {string.Join(",", versions)}, required: {string.Join(",", requiredVersions)})");
            return maxVersion;
        }
    }
}
