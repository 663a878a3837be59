/*
 * Turns a lambda that constructs an attribute, such as `() => new SomeAttribute(1) { Name = x }`,
 * into an EntityAttribute that holds the attribute type, its constructor argument values and its
 * named argument values. Build looks at the lambda body. A plain new-expression yields only
 * constructor arguments, while an object initializer also yields one named argument per member
 * assignment. Each argument expression is reduced to a value by ToValue, which handles constants,
 * captured fields, array initializers (through ParseNewArray, which calls back into ToValue for
 * each element) and conversions. Any other shape throws NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Activities.DesignViewModels
{
    public static class EntityAttributeBuilder
    {
        public static EntityAttribute Build<T>(Expression<Func<T>> expression) where T : Attribute
        {
            if (expression is null)
                throw new NotSupportedException();

            // Only ParseNewExpression assigns this, and every switch branch that reaches the
            // return calls it, so it is always set by then.
            Type attributeType;
            var constructorArgs = new List<object>();
            var namedArguments = new List<(string Name, object Value)>();

            IReadOnlyList<EntityAttributeNamedArgumentValue> CreateNamedArguments()
            {
                return namedArguments.Select(x => new EntityAttributeNamedArgumentValue {
                    Name = x.Name,
                    Value = new EntityAttributeArgumentValue(x.Value)
                }).ToArray();
            }
            // These two local functions read the lists that the parsing functions fill, so they
            // must run only after the switch below, as the return does.
            IReadOnlyList<EntityAttributeArgumentValue> CreateConstructorArguments()
            {
                return constructorArgs.Select(value => new EntityAttributeArgumentValue(value)).ToArray();
            }
            void ParseNewExpression(NewExpression newExpression)
            {
                attributeType = newExpression.Type;
                constructorArgs.AddRange(newExpression.Arguments.Select(ToValue<T>));
            }
            (string Name, object Value) ParseMemberAssignment(MemberAssignment memberAssignment) => (memberAssignment.Member.Name, ToValue<T>(memberAssignment.Expression));
            // Only plain `Prop = value` bindings are accepted; nested initializers (`Prop = { ...
            // }`) and collection bindings throw.
            void ParseBinding(MemberBinding binding)
            {
                switch (binding)
                {
                    case MemberAssignment ma:
                        namedArguments.Add(ParseMemberAssignment(ma));
                        break;
                    default:
                        throw new NotSupportedException($"Not supported binding: {binding}");
                }
            }

            var expressionBody = expression.Body;
            switch (expressionBody)
            {
                // For an object initializer, constructor arguments are taken first and then one
                // named argument per binding, in source order.
                case MemberInitExpression mie when mie.NewExpression is { } ne:
                    ParseNewExpression(ne);
                    foreach (var bd in mie.Bindings)
                        ParseBinding(bd);
                    break;
                case NewExpression ne:
                    ParseNewExpression(ne);
                    break;
                default:
                    // For example, a lambda that returns a variable or a method call result ends
                    // up here.
                    throw new NotSupportedException("Cannot extract attribute information from expression: " + expression.Body?.ToString());
            }
            return new EntityAttribute(attributeType) { ConstructorArguments = CreateConstructorArguments(), NamedArguments = CreateNamedArguments() };
        }

        internal static (Type Type, object Array) ParseNewArray<T>(NewArrayExpression newArr) where T : Attribute
        {
            // newArr.Type is the array type itself (e.g. string[]), so this creates an array of
            // the right length, and the IList cast lets elements be assigned without knowing the
            // element type.
            var valueArray = (IList?)Activator.CreateInstance(newArr.Type, newArr.Expressions.Count);
            if (valueArray == null)
                throw new InvalidOperationException();

            for (var i = 0; i < newArr.Expressions.Count; i++)
            {
                var expression = newArr.Expressions[i];
                valueArray[i] = ToValue<T>(expression);
            }
            return (newArr.Type, valueArray);
        }

        internal static object ToValue<T>(Expression expression) where T : Attribute
        {
            switch (expression)
            {
                case ConstantExpression constant:
                    return constant.Value!;
                // A captured local is lifted into a field of a closure object held in a
                // ConstantExpression, so its current value is read through reflection; static
                // fields and properties do not match and throw.
                case MemberExpression { Expression: ConstantExpression valueOwner, Member: FieldInfo field }:
                    return field.GetValue(valueOwner.Value)!;
                // Only `new[] { a, b }` style initializers qualify; `new int[3]` has NodeType
                // NewArrayBounds and falls to the default case.
                case NewArrayExpression newArr when expression.NodeType == ExpressionType.NewArrayInit:
                    return ParseNewArray<T>(newArr).Array;
                // Implicit conversions, such as an int passed to an object parameter, are
                // unwrapped, and the operand's own value is returned unconverted.
                case UnaryExpression { NodeType: ExpressionType.Convert, Operand: { } operand }:
                    return ToValue<T>(operand);
                default:
                    throw new NotSupportedException($"Expression not supported for argument value: {expression}");
            }
        }
    }
}
