// Stand-in for the shared-kernel library's enum-like value object: written from its callers
// (static instances built from a key, ToString compared with stored strings). The key is the
// identity: ToString gives it, and two instances with the same key are equal.
namespace UiPath.SharedKernel.ValueObjects
{
    public abstract class EnumValueObject<T> where T : EnumValueObject<T>
    {
        protected EnumValueObject()
        {
        }

        protected EnumValueObject(string key)
        {
            Key = key;
        }

        public string Key { get; protected set; }

        public override string ToString()
        {
            return Key;
        }

        public override bool Equals(object obj)
        {
            return obj is T other && other.GetType() == GetType() && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }
    }
}
