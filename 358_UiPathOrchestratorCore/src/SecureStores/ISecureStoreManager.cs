/*
 * Registry of secure stores: it registers stores, lists the available store types and looks one up
 * by identifier in Try-pattern style.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.Extensibility.SecureStores;

namespace UiPath.Orchestrator.Core.SecureStores
{
    public interface ISecureStoreManager
    {
        void RegisterSecureStore(ISecureStore secureStore);

        IEnumerable<string> GetAvailableSecureStoreTypes();
        bool TryGetSecureStore(string identifier, out ISecureStore secureStore);
    }
}
