namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Takes over the values of another instance of the same type.
    /// </summary>
    public interface ICopyFrom<in T>
    {
        void CopyFrom(T other);
    }
}
