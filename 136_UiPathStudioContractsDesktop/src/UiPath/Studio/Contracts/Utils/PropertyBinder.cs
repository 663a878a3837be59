using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.Studio.Contracts.Utils
{
    /// <summary>
    /// One-way bindings between plain objects: a target's property takes a source's property value now and each
    /// time the source reports it changed, until the target is unbound.
    /// </summary>
    public static class PropertyBinder
    {
        private static readonly object s_sync = new object();
        private static readonly List<Binding> s_bindings = new List<Binding>();

        /// <summary>Keeps <paramref name="targetProperty"/> of the target equal to <paramref name="sourceProperty"/> of the source.</summary>
        public static void BindPropertyTo<TSource, TTarget, TValue>(this TSource source, Expression<Func<TSource, TValue>> sourceProperty,
            TTarget target, Expression<Func<TTarget, TValue>> targetProperty)
            where TSource : INotifyPropertyChanged
        {
            var sourceName = GetPropertyName(sourceProperty);
            var getter = sourceProperty.Compile();
            var setter = GetProperty(targetProperty);
            void Update() => setter.SetValue(target, getter(source));
            PropertyChangedEventHandler handler = (_, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == sourceName)
                {
                    Update();
                }
            };

            source.PropertyChanged += handler;
            lock (s_sync)
            {
                s_bindings.Add(new Binding(source, handler, target));
            }

            Update();
        }

        /// <summary>Ends every binding into the target.</summary>
        public static void UnbindTarget(object target)
        {
            List<Binding> removed;
            lock (s_sync)
            {
                removed = s_bindings.Where(b => ReferenceEquals(b.Target, target)).ToList();
                s_bindings.RemoveAll(b => ReferenceEquals(b.Target, target));
            }

            foreach (var binding in removed)
            {
                binding.Source.PropertyChanged -= binding.Handler;
            }
        }

        private static string GetPropertyName(LambdaExpression expression) =>
            (expression.Body as MemberExpression)?.Member.Name ?? throw new ArgumentException("A property access is expected.", nameof(expression));

        private static PropertyInfo GetProperty(LambdaExpression expression) =>
            (expression.Body as MemberExpression)?.Member as PropertyInfo ?? throw new ArgumentException("A property access is expected.", nameof(expression));

        private sealed class Binding
        {
            public Binding(INotifyPropertyChanged source, PropertyChangedEventHandler handler, object target)
            {
                Source = source;
                Handler = handler;
                Target = target;
            }

            public INotifyPropertyChanged Source { get; }

            public PropertyChangedEventHandler Handler { get; }

            public object Target { get; }
        }
    }
}
