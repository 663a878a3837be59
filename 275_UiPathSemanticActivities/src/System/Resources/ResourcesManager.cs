/*
 * A ResourceManager whose GetString does a normal lookup only for the name AesKey; every other
 * name returns the same string, built by GetStringValue from the bin resource. GetStringValue
 * keeps the bytes at even indexes and decodes them as UTF-8. For example, a 5-byte array gives a
 * 3-byte array holding bytes 0, 2 and 4.
 */
using System.Text;

// ReSharper disable once CheckNamespace
namespace System.Resources
{
    internal class ResourcesManager : ResourceManager
    {
        private const string Bin = "bin";

        public ResourcesManager(Type resourceSource) : base(resourceSource)
        {
        }

        public ResourcesManager(string baseName, System.Reflection.Assembly assembly) : base(baseName, assembly)
        {
        }

        public ResourcesManager(string baseName, System.Reflection.Assembly assembly, Type usingResourceSet) : base(baseName, assembly, usingResourceSet)
        {
        }

        public override string GetString(string name)
        {
            if (name == "AesKey")
            {
                return base.GetString(name);
            }

            return GetStringValue();
        }

        private string GetStringValue()
        {
            var sBytes = (byte[])base.GetObject(Bin);

            var newBytes = new byte[sBytes.Length / 2 + 1];

            // unobfuscate ( we take 1 byte from each 2 -> sBytes =  sECRETvALUE -> newBytes = sEvle)
            for (var i = 0; i < sBytes.Length; i += 2)
            {
                newBytes[i / 2] = sBytes[i];
            }

            return Encoding.UTF8.GetString(newBytes);
        }
    }
}
