/*
 * Keeps groups of fields, registered per enum value through getter and setter delegates, so that
 * only the group for the current value holds data. When Update switches from one value to another,
 * it first restores the new value's group from backup, then snapshots the old group into
 * BackupValues, clears it by passing null to each setter, and records the new value. Register must
 * be called for every key that Update can reach before the switch happens, because a missing key
 * makes the dictionary lookup throw.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Activities.Utils
{
    [Serializable]
    public class BackupSlot<TSwitch>
        where TSwitch : struct, Enum
    {
        /// <summary>
        /// Per key: getters and setters in matching order, plus a check that is true when any field
        /// in the group currently has a value.
        /// </summary>
        private readonly Dictionary<TSwitch, (List<Func<object>>, List<Action<object>>, Func<bool>)>
            _fields = new ();

        public TSwitch? StoredValue { get; set; }
        /// <summary>
        /// Each list holds values in the order of that key's getters, and that is the order used
        /// when they are given back to the setters.
        /// </summary>
        public Dictionary<TSwitch, List<object>> BackupValues { get; set; } =
            new Dictionary<TSwitch, List<object>>();

        internal void Update(TSwitch newValue)
        {
            // On the first call the new value is simply adopted, and the equality check below then
            // returns without touching any field.
            if (StoredValue == null)
            {
                StoredValue = newValue;
            }

            if (StoredValue.Value.Equals(newValue))
            {
                return;
            }

            // Restoring happens before the old group is cleared. For example, switching from A to
            // B fills B's fields from BackupValues[B], then saves A's values and clears A.
            SetValueFromBackup(newValue);

            var (getterLists, setterLists, _) = _fields[StoredValue.Value];
            BackupValues[StoredValue.Value] = getterLists.Select(x => x()).ToList();
            foreach (Action<object> setter in setterLists)
            {
                setter(null);
            }

            StoredValue = newValue;
        }

        private void SetValueFromBackup(TSwitch newValue)
        {
            var (_, newSetters, hasValue) = _fields[newValue];
            // BackupValues has a public setter, so it can be null here and is recreated before
            // use.
            if (BackupValues == null)
            {
                BackupValues = new Dictionary<TSwitch, List<object>>();
            }

            // Restores only when a backup exists and none of the new group's fields are set, so
            // values already entered are not overwritten.
            if (BackupValues.TryGetValue(newValue, out List<object> backupValues) && !hasValue())
            {
                // in backup values order is the same as they were added, so setters must have the same order

                // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                newSetters
                    .Zip(backupValues, (fieldSetter, backup) =>
                        {
                            fieldSetter(backup);
                            return true;
                        })
                    .ToList();
            }
        }

        /// <summary>
        /// An InArgument counts as set only when its Expression is non-null; any other value counts
        /// as set when it is non-null.
        /// </summary>
        private static bool HasValue<T>(T arg)
        {
            return (arg is InArgument inArgument
                ? (inArgument as Argument)?.Expression
                : (object)arg) != null;
        }

        /// <summary>
        /// Chosen when the static type is a sequence, so an empty sequence counts as no value.
        /// </summary>
        private static bool HasValue<T>(IEnumerable<T> arg)
        {
            if (arg == null)
            {
                return false;
            }

            return arg.Any();
        }

        /// <summary>
        /// Registering the same key again replaces its earlier group.
        /// </summary>
        internal void Register<T>(TSwitch key, Func<T> getter, Action<T> setter)
        {
            _fields[key] = (
                new List<Func<object>>
                {
                    () => getter()
                },
                new List<Action<object>>
                {
                    a => setter((T)a)
                },
                () => HasValue(getter()));
        }

        internal void Register<T1, T2>(TSwitch key, Func<T1> getter1, Action<T1> setter1, Func<T2> getter2, Action<T2> setter2)
        {
            _fields[key] = (
                new List<Func<object>>
                {
                    () => getter1(),
                    () => getter2()
                },
                new List<Action<object>>
                {
                    a => setter1((T1)a),
                    a => setter2((T2)a)
                },
                () => HasValue(getter1()) || HasValue(getter2()));
        }

        internal void Register<T1, T2, T3>(TSwitch key, Func<T1> getter1, Action<T1> setter1, Func<T2> getter2, Action<T2> setter2, Func<T3> getter3, Action<T3> setter3)
        {
            _fields[key] = (
                new List<Func<object>>
                {
                    () => getter1(),
                    () => getter2(),
                    () => getter3()
                },
                new List<Action<object>>
                {
                    a => setter1((T1)a),
                    a => setter2((T2)a),
                    a => setter3((T3)a)
                },
                () => HasValue(getter1()) || HasValue(getter2()) || HasValue(getter3()));
        }

        internal void Register<T1, T2, T3, T4>(TSwitch key, Func<T1> getter1, Action<T1> setter1, Func<T2> getter2, Action<T2> setter2, Func<T3> getter3, Action<T3> setter3, Func<T4> getter4, Action<T4> setter4)
        {
            _fields[key] = (
                new List<Func<object>>
                {
                    () => getter1(),
                    () => getter2(),
                    () => getter3(),
                    () => getter4()
                },
                new List<Action<object>>
                {
                    a => setter1((T1)a),
                    a => setter2((T2)a),
                    a => setter3((T3)a),
                    a => setter4((T4)a)
                },
                () => HasValue(getter1()) || HasValue(getter2()) || HasValue(getter3()) || HasValue(getter4()));
        }

        /// <summary>
        /// The getter's result is copied into a new List&lt;T&gt;, so the backup does not change
        /// when the source sequence changes later.
        /// </summary>
        internal void Register<T>(TSwitch key, Func<IEnumerable<T>> getter, Action<List<T>> setter)
        {
            _fields[key] = (
                new List<Func<object>>
                {
                    () => getter()?.Cast<T>().ToList()
                },
                new List<Action<object>>
                {
                    a => setter(a as List<T>)
                },
                () => HasValue(getter()));
        }
    }
}
