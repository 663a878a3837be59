namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// Takes the data that a recording produces, one item at a time.
    /// </summary>
    internal interface IDataConsumer<T>
    {
        void Process(T data);
    }
}
