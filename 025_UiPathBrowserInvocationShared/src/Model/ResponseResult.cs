namespace UiPath.BrowserInvocation.Shared.Model
{
    /// <summary>
    /// The body of a robot API answer: the handler's result in one envelope.
    /// </summary>
    public class ResponseResult<T>
    {
        public ResponseResult(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }
}
