namespace UiPath.Scheduler.Core.Serialization
{
    /// <summary>
    /// Extension forms of <see cref="SerializationHelper"/>.
    /// </summary>
    public static class SerializationExtensions
    {
        public static string Serialize(this object value) => SerializationHelper.Serialize(value);

        public static T Deserialize<T>(this string value) => SerializationHelper.Deserialize<T>(value);
    }
}
