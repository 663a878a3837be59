/*
 * A typed DesignProperty. It rejects values that are not T and exposes Value as T. It derives the
 * argument direction from T, and wraps typed validation delegates in AsyncValidator<T> before
 * handing them to the shared validator list.
 */
using System.ComponentModel.DataAnnotations;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace System.Activities.DesignViewModels
{
    public class DesignProperty<T> : DesignProperty
    {
        private PropertyDirection _direction;

        public DesignProperty(Guid id) : base(id)
        {
            AutoDetectDirection();
        }

        public DesignProperty()
        {
            AutoDetectDirection();
        }

        public override PropertyDirection Direction => _direction;

        public override bool SupportsExpressions => PropertyType.SupportsExpression();

        protected override void CheckValue(object value)
        {
            // Null passes for any T, even a value type; the typed getter then maps it to
            // default(T).
            if (value != null && !(value is T))
                throw new ArgumentException($"Expected value of type {typeof(T)}, and got value of type {value.GetType()}", nameof(value));
        }

        public new T Value
        {
            // A null base value maps to default(T), for example 0 for int.
            get => base.Value != null ? (T)(base.Value) : default(T);
            set => base.Value = value;
        }

        public override Type PropertyType => typeof(T);

        /// <summary>
        /// Unlike the base rule, a value equal to default counts as empty. For example, 0 for int
        /// or false for bool gives false, even though the base value is not null.
        /// </summary>
        public override bool HasValue => !EqualityComparer<T>.Default.Equals(Value, default(T));

        public void AddValidator(IAsyncValidator<T> validator)
        {
            base.AddValidator(validator);
        }

        public void AddValidator(Func<T, ValidationResult> validation)
        {
            base.AddValidator(new AsyncValidator<T>(validation));
        }

        public void AddAsyncValidator(Func<T, ValueTask<ValidationResult>> validation)
        {
            base.AddValidator(new AsyncValidator<T>(validation));
        }

        /// <summary>
        /// Runs from both constructors, so the direction is fixed for the instance's lifetime. The
        /// checks run In, Out, InOut, and the first match wins.
        /// </summary>
        private void AutoDetectDirection()
        {
            if (typeof(T).Is<InArgument>())
            {
                _direction = PropertyDirection.In;
            }
            else if (typeof(T).Is<OutArgument>())
            {
                _direction = PropertyDirection.Out;
            }
            else if (typeof(T).Is<InOutArgument>())
            {
                _direction = PropertyDirection.InOut;
            }
            else
            {
                _direction = PropertyDirection.None;
            }
        }

    }
}
