namespace UiPath.MobileAutomation.Activities.Runtime
{
    /// <summary>
    /// Hands a step the services it works with; a step built with none uses its defaults.
    /// </summary>
    public interface IServiceResolver
    {
        T Resolve<T>() where T : class;
    }
}
