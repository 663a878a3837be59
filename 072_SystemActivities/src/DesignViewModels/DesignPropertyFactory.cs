/*
 * Maps a CLR property type to the DesignProperty class that models it and creates an instance by
 * reflection. Exact non-generic matches are tried first, then argument generic type definitions
 * closed over their single type argument. Any other type falls back to DesignProperty<T> closed
 * over the type itself.
 */
using System.Activities.DesignViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    public class DesignPropertyFactory : IInternalDesignPropertyFactory
    {
        public DesignProperty CreateInstanceFor(Type propertyType)
        {
            if(_designPropertyNonGenericMapping.TryGetValue(propertyType, out Type designPropertyType))
            {
                 // For example, InArgument yields DesignInArgument, and object yields the plain
                 // base class rather than DesignProperty<object>.
                 return (DesignProperty)Activator.CreateInstance(designPropertyType);
            }
            // For example, InArgument<string> becomes DesignInArgument<string>. Single() throws
            // unless exactly one type argument exists, which holds for every mapped definition.
            if(propertyType.IsGenericType && _designPropertyGenericTypeDefinitionMapping.TryGetValue(propertyType.GetGenericTypeDefinition(), out Type genericPropertyType))
            {
                Type innerPropertyType = propertyType.GenericTypeArguments.Single();
                return (DesignProperty)Activator.CreateInstance(genericPropertyType.MakeGenericType(innerPropertyType));   
            }
            // For example, int yields DesignProperty<int>, and an unmapped generic type such as
            // List<int> yields DesignProperty<List<int>>.
            return (DesignProperty)Activator.CreateInstance(typeof(DesignProperty<>).MakeGenericType(propertyType));
        }

        private static readonly Dictionary<Type, Type> _designPropertyNonGenericMapping =
            new Dictionary<Type, Type>
            {
                [typeof(object)] = typeof(DesignProperty),
                [typeof(InOutArgument)] = typeof(DesignInOutArgument),
                [typeof(InArgument)] = typeof(DesignInArgument),
                [typeof(OutArgument)] = typeof(DesignOutArgument)
            };
        private static readonly Dictionary<Type, Type> _designPropertyGenericTypeDefinitionMapping =
            new Dictionary<Type, Type>
            {
                [typeof(InOutArgument<>)] = typeof(DesignInOutArgument<>),
                [typeof(InArgument<>)] = typeof(DesignInArgument<>),
                [typeof(OutArgument<>)] = typeof(DesignOutArgument<>)
            };
    }
}
