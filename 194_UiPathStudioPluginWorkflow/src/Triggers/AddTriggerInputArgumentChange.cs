/*
 * Adds a named argument to the workflow root as an undoable change, replacing any argument that
 * already has that name. The first Apply builds a list of collection changes against the root's
 * argument collection: a delete of the first argument whose name matches, then an insert of a new
 * DynamicActivityProperty that wraps an argument of the given type and direction. The list is
 * cached, so later Apply calls replay the same changes. GetInverse returns a new instance with the
 * same settings that holds the inverted changes in reverse order.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using ModelItemExtensions = UiPath.Studio.Plugin.Workflow.Extensions.ModelItemExtensions;

namespace UiPath.Studio.Plugin.Workflow.Triggers
{
    internal sealed class AddTriggerInputArgumentChange : Change
    {
        private readonly ModelTreeManager _modelTreeManager;
        private readonly string _name;
        private readonly Type _type;
        private readonly ArgumentDirection _direction;
        /// <summary>
        /// Null until the first Apply builds it, and reused after that; the private constructor
        /// fills it in ahead of time for inverses.
        /// </summary>
        private IReadOnlyList<Change> _changes;

        public AddTriggerInputArgumentChange(ModelTreeManager modelTreeManager, string name, Type type, ArgumentDirection direction)
        {
            _modelTreeManager = modelTreeManager;
            _name = name;
            _type = type;
            _direction = direction;
        }

        /// <summary>
        /// Builds an inverse with the same settings and a ready-made change list, so its Apply
        /// never calls CreateChanges.
        /// </summary>
        private AddTriggerInputArgumentChange(AddTriggerInputArgumentChange source, IReadOnlyList<Change> changes)
            : this(source._modelTreeManager, source._name, source._type, source._direction) =>
            _changes = changes;

        public override string Description => string.Empty;

        public override bool Apply()
        {
            _changes ??= CreateChanges();
            foreach (var change in _changes)
            {
                change.Apply();
            }
            // Returns true whatever each inner change's Apply returned.
            return true;
        }

        /// <summary>
        /// Inverting each change and reversing the order undoes the insert before restoring the
        /// deleted argument. Before the first Apply the list is null, so the inverse gets an empty
        /// list and applying it does nothing.
        /// </summary>
        public override Change GetInverse() =>
            new AddTriggerInputArgumentChange(
                this,
                (_changes ?? Array.Empty<Change>()).Select(change => change.GetInverse()).Reverse().ToList());

        private IReadOnlyList<Change> CreateChanges()
        {
            var arguments = _modelTreeManager.Root.GetArgumentCollection();
            var list = new List<Change>();

            // The comparison is ordinal and case-sensitive, so "Input" and "input" are separate
            // arguments; only the first match is removed.
            var existing = arguments.FirstOrDefault(a => string.Equals(ModelItemExtensions.GetName(a), _name, StringComparison.Ordinal));
            if (existing is not null)
            {
                list.Add(new CollectionChange
                {
                    Collection = arguments,
                    Item = existing,
                    Index = -1,
                    ModelTreeManager = _modelTreeManager,
                    Operation = CollectionChange.OperationType.Delete
                });
            }

            // For example, a string type with direction In gives an InArgument<string>, and that
            // runtime type becomes the property type.
            var argument = Argument.Create(_type, _direction);
            var property = new DynamicActivityProperty
            {
                Name = _name,
                Type = argument.GetType(),
                Value = argument
            };
            list.Add(new CollectionChange
            {
                Collection = arguments,
                Item = _modelTreeManager.CreateModelItem(arguments, property),
                Index = -1,
                ModelTreeManager = _modelTreeManager,
                Operation = CollectionChange.OperationType.Insert
            });

            return list;
        }
    }
}
