/*
 * Keeps known Orchestrator connections as a dictionary from URL to machine key. It can turn them
 * into JSON for storage, where machine keys are encrypted through StringEncryptor and URLs stay
 * plain text. Deserialize replaces the whole dictionary and decrypts each value.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Shared;

namespace UiPath.Agent
{
    public class ConnectionHistory : IConnectionHistory
    {
        private IDictionary<string, string> _entries = new Dictionary<string, string>();

        /// <summary>
        /// Builds a new read-only snapshot on every read, so later changes do not show up in a list
        /// already returned.
        /// </summary>
        public IReadOnlyCollection<ConnectionEntry> Entries =>
            _entries.Select(x => new ConnectionEntry(x.Key, x.Value)).ToList().AsReadOnly();

        public bool AddOrUpdate(ConnectionEntry entry)
        {
            // True for a new URL or a changed key. For example, adding ("a", "k1") and then ("a",
            // "k2") returns true both times, while adding ("a", "k2") again returns false.
            var mustUpdateHistory = !_entries.ContainsKey(entry.OrchestratorUrl) ||
                                    _entries[entry.OrchestratorUrl] != entry.MachineKey;
            _entries[entry.OrchestratorUrl] = entry.MachineKey;
            return mustUpdateHistory;
        }

        public bool Remove(ConnectionEntry entry)
        {
            return _entries.Remove(entry.OrchestratorUrl);
        }

        public void Clear()
        {
            _entries.Clear();
        }

        public string Serialize()
        {
            var encryptedEntries = _entries.ToDictionary(x => x.Key, x => StringEncryptor.Encrypt(x.Value));

            return JsonConvert.SerializeObject(encryptedEntries, Formatting.Indented);
        }

        public void Deserialize(string text)
        {
            // When the JSON yields null, the history becomes empty instead of null.
            _entries = JsonConvert.DeserializeObject<IDictionary<string, string>>(text);
            if (_entries == null)
            {
                _entries = new Dictionary<string, string>();
            }

            // make a copy, because we are iterating it
            foreach (var key in _entries.Keys.ToList())
            {
                _entries[key] = StringEncryptor.Decrypt(_entries[key]);
            }
        }
    }
}
