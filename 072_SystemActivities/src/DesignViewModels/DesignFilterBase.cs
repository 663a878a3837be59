/*
 * Design-time model of one filter group: a logical operator, a collection of conditions and nested
 * groups, plus a Converter that turns the whole tree into the object handed to the GUI. Clone
 * copies the tree recursively and keeps the Ids. CreateCopyFilter makes an empty sibling that
 * shares the data source, logical operator, converter and condition factory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public sealed class DesignFilterBase : ICloneable
    {
        private readonly IDataSource _dataSource;

        public int OrderIndex { get; set; }

        public string Id { get; set; } = Guid.NewGuid().ToString();
        public List<DesignFilterBase> Groups { get; internal set; } = new();

        public DesignFilterBase(IDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public IDataSource GetLogicalOperators()
        {
            return _dataSource;
        }

        public object LogicalOperator { get; set; }

        public DesignFilterCollection Collection { get; internal set; }

        public Func<DesignFilterBase, object> Converter { get; internal set; }

        /// <summary>
        /// Collection and Converter must be set before calling this. With no conditions and no
        /// groups, the converter is not called at all.
        /// </summary>
        public object GetValue()
        {
            // If there is no condition & group, return null
            if (Collection.Conditions.Count == 0 && !Groups.Any())
            {
                return null;
            }

            // Convert the expression into the appropriate object for the GUI
            return Converter.Invoke(this);
        }

        public object Clone()
        {
            // The copy starts with a new Guid and empty lists, so the Id, conditions and groups
            // are filled in below.
            var result = CreateCopyFilter();
            foreach (var condition in Collection.Conditions)
            {
                // Each condition is a new object, but its Value, Criteria, Operator and Settings
                // are the same references as in the original.
                result.Collection.Conditions.Add(
                    new DesignFilterCondition(condition.Id)
                    {
                        Value = condition.Value,
                        Criteria = condition.Criteria,
                        Operator = condition.Operator,
                        Settings = condition.Settings,
                        OrderIndex = condition.OrderIndex
                    });
            }

            foreach (var group in Groups)
            {
                var clonedGroup = (DesignFilterBase)group.Clone();
                result.Groups.Add(clonedGroup);
            }

            // Keeping the Id lets the clone be matched to the original.
            result.Id = this.Id;
            result.OrderIndex = this.OrderIndex;

            return result;
        }

        public DesignFilterBase CreateCopyFilter()
        {
            var result = new DesignFilterBase(_dataSource)
            {
                LogicalOperator = LogicalOperator,
                Converter = Converter,
                Collection = new DesignFilterCollection()
            };

            result.Collection.Adder = Collection.Adder;

            return result;
        }
    }
}
