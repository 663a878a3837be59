// Stand-in for the generated REST client of the credentials proxy: request and response bodies.
using System.Collections.Generic;

namespace UiPath.OrchestratorCredentialsProxy.Web.Client.Current.Models
{
    public enum ConfigurationValueType
    {
        String,
        Number,
        Choice,
        Boolean,
        Section,
        Secret
    }

    public class ConfigurationEntry
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }

        public ConfigurationValueType? ValueType { get; set; }
    }

    public class CredentialStoreDto
    {
        public string Identifier { get; set; }

        public bool? IsReadOnly { get; set; }

        public IList<ConfigurationEntry> StoreConfiguration { get; set; }
    }

    public class CredentialStoresDto
    {
        public IDictionary<string, CredentialStoreDto> Stores { get; set; }
    }

    public class SecureStoreCredentialWithKey
    {
        public string Key { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class SecureStoreValueWithKey
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class SecureStoreKeyDto
    {
        public string Key { get; set; }
    }

    public class SecureStoreCredentialDto
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class SecureStoreValueDto
    {
        public string Value { get; set; }
    }

    public class CreateSecureStoreCredentialRequest
    {
        public string Context { get; set; }

        public SecureStoreCredentialWithKey StoreCredential { get; set; }
    }

    public class CreateSecureStoreValueRequest
    {
        public string Context { get; set; }

        public SecureStoreValueWithKey StoreValue { get; set; }
    }

    public class UpdateSecureStoreCredentialRequest
    {
        public string Context { get; set; }

        public string OldKey { get; set; }

        public SecureStoreCredentialWithKey StoreCredential { get; set; }
    }

    public class UpdateSecureStoreValueRequest
    {
        public string Context { get; set; }

        public string OldKey { get; set; }

        public SecureStoreValueWithKey StoreValue { get; set; }
    }

    public class RetriveCredentialStoreCredentialRequest
    {
        public string Context { get; set; }

        public string Key { get; set; }
    }

    public class RetriveCredentialStoreValueRequest
    {
        public string Context { get; set; }

        public string Key { get; set; }
    }

    public class DeleteCredentialStoreEntityRequest
    {
        public string Context { get; set; }

        public string Key { get; set; }
    }

    public class ValidateCredentialStoreRequest
    {
        public string Context { get; set; }
    }
}
