using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>Exports the class as an implementation of the contract type given (once per contract).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class Export4Attribute : Attribute
    {
        public Export4Attribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; }
    }
}
