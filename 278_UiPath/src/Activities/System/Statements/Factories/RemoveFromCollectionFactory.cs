using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Designer.BackEnd;
using UiPath.Activities.System.Workflow;

namespace UiPath.Activities.System.Statements.Factories;

/// <inheritdoc />
public class RemoveFromCollectionFactory : IActivityFactory
{
    /// <summary>
    /// Resolved once by name; renaming CreateRemoveFromCollectionFactory without updating this
    /// lookup breaks Create.
    /// </summary>
    private static readonly MethodInfo Factory
        = typeof(RemoveFromCollectionFactory).GetMethod(nameof(CreateRemoveFromCollectionFactory));

    private readonly Func<string, Type, object> _createArgument;

    /// <summary>
    ///. Initializes a new instance of the <see cref="RemoveFromCollectionFactory" /> class.
    /// </summary>
    /// <param name="createArgument">The delegate that generates an <see cref="InArgument" /> for a specific type and value.</param>
    public RemoveFromCollectionFactory(Func<string, Type, object> createArgument) => _createArgument = createArgument;

    /// <inheritdoc />
    public IReadOnlyCollection<RequiredProperty> GetRequiredProperties()
        => new[]
        {
            new RequiredProperty(new Property(nameof(ExistsInCollection<object>.Collection), "The collection.", PropertyType.InArgument)
            {
                IsExpression = true
            })
            {
                // Only types assignable to ICollection<> are offered, so Create can take the inner
                // element type.
                IsTypeCompatible = type => TypeHelper.IsAssignableToGenericType(typeof(ICollection<>), type)
            }
        };

    /// <inheritdoc />
    public Activity Create(CreateActivityContext context)
    {
        // Only the first required value is used, matching the single property declared above.
        var (collectionValue, collectionType) = context.RequiredValues.First();
        // The element type is known only at runtime, so the generic helper is closed over it by
        // reflection; for a List<int> it calls CreateRemoveFromCollectionFactory<int>.
        return (Activity)Factory.MakeGenericMethod(TypeHelper.GetInnerType(collectionType))
            .Invoke(this, new[] { collectionValue });
    }

    /// <summary>
    /// A helper generic method used to create the activity.
    /// </summary>
    /// <typeparam name="T">The type to be used for generic activity.</typeparam>
    /// <param name="value">The value to be set for the "Collection" property</param>
    /// <returns>An <see cref="Activity"/> instance.</returns>
    public Activity CreateRemoveFromCollectionFactory<T>(string value)
    {
        // The delegate must return an InArgument<ICollection<T>> for the requested type, or this
        // cast throws.
        var collection = (InArgument<ICollection<T>>)_createArgument(value, typeof(InArgument<ICollection<T>>));
        return new RemoveFromCollection<T>() { Collection = collection };
    }
}
