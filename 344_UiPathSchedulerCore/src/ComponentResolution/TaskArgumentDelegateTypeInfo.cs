using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution;

/// <summary>
/// Indicates information and options about a registered delegate type.
/// </summary>
public class TaskArgumentDelegateTypeInfo
{
    /// <summary>
    /// InterfaceType is the single ITaskArgumentsDelegate&lt;TParams, TArgs&gt; closed interface;
    /// argument 0 is the parameters type and argument 1 the arguments type.
    /// </summary>
    public TaskArgumentDelegateTypeInfo(Type delegateType)
    {
        DelegateType = delegateType;

        InterfaceType = ValidateTaskArgumentDelegateType(delegateType);
        var genericParameters = InterfaceType.GenericTypeArguments;
        ParametersType = genericParameters[0];
        ArgumentsType = genericParameters[1];
    }

    /// <summary>
    /// The type of the resolved handler.
    /// </summary>
    public Type DelegateType { get; }

    /// <summary>
    /// The type of the delegate type.
    /// </summary>
    public Type InterfaceType { get; }

    /// <summary>
    /// The type of the resolved delegate's parameters.
    /// </summary>
    public Type ParametersType { get; }

    /// <summary>
    /// The type of the resolved delegate's arguments.
    /// </summary>
    public Type ArgumentsType { get; }

    /// <summary>
    /// Check the supplied <paramref name="parameters"/> against the expected contract of the resolved delegate.
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public bool CheckParameters(object parameters)
    {
        if (parameters is null)
        {
            throw new InvalidOperationException($"Invalid parameters for {DelegateType.Name}");
        }

        // Accepts subclasses or implementations of ParametersType, not only an exact match.
        if (!ParametersType.IsAssignableFrom(parameters.GetType()))
        {
            throw new InvalidOperationException(
                $"The parameters object type {parameters.GetType().Name} is incompatible with the expected parameters type {ParametersType.Name}");
        }

        // Never returns false; every failure throws instead.
        return true;
    }

    /// <summary>
    /// See <see cref="CheckParameters"/>
    /// </summary>
    /// <param name="delegateType"></param>
    /// <param name="name"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static bool CheckParameters(Type delegateType, string name, object parameters)
        => TaskArgumentDelegateResolutionCache
            .GetOrAdd(name, delegateType)
            .TypeInfo
            .CheckParameters(parameters);

    /// <summary>
    /// Perform type validation at registration time
    /// </summary>
    /// <param name="implType"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static Type ValidateTaskArgumentDelegateType(Type implType)
    {
        // Exactly one matching closed interface is required; zero or two or more throw, so
        // InterfaceType is never ambiguous.
        var implementingInterfaces = implType.GetMatchingGenericInterfaces(
            typeof(ITaskArgumentsDelegate<,>));

        if (implementingInterfaces.Length == 0)
        {
            throw new InvalidOperationException(
                $"TaskArgumentDelegate {implType.Name} does not implement either ITaskArgumentDelegate<TParams, TArgument>");
        }

        if (implementingInterfaces.Length >= 2)
        {
            throw new InvalidOperationException(
                $"TaskArgumentDelegate {implType.Name} should not implement multiple ITaskArgumentDelegate<TParams, TArgument> interfaces");
        }

        return implementingInterfaces[0];
    }
}
