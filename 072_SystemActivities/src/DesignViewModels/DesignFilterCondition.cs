/*
 * One filter row: the chosen criterion, operator and value. Its value type, mode and data sources
 * are looked up from the shared FilterSettings on every access, so they follow the current
 * Criteria and Operator. Settings must be set before any of these lookups.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public sealed class DesignFilterCondition
    {
        private string _id;

        public DesignFilterCondition()
        {
            Id = Guid.NewGuid().ToString();
        }

        public DesignFilterCondition(string id)
        {
            Id = id;
        }
        
        public int OrderIndex { get; set; }

        public string Id
        {
            get => _id;
            init => _id = value;
        }

        public object Operator { get; set; }

        public object Criteria { get; set; }

        public object Value { get; set; }

        internal FilterSettings Settings { get; set; }

        public Type ValueType => Settings.GetSettings(Criteria, Operator).ValueType;

        public FilterMode ValueMode => Settings.GetSettings(Criteria, Operator).Mode;

        public IDataSource GetValueDataSource()
        {
            return Settings.GetSettings(Criteria, Operator).DataSource;
        }

        internal ValueSettings FilterSettings => Settings.GetSettings(Criteria, Operator);

        /// <summary>
        /// Changes the Id after construction, which the init accessor alone does not allow.
        /// </summary>
        internal void OverrideId(string id)
        {
            _id = id;
        }

        public IDataSource GetCriteria()
        {
            return Settings.CriteriaDataSource;
        }

        public IDataSource GetOperators()
        {
            return Settings.GetOperatorSource(Criteria);
        }

        internal void Update(object newOperator, object newValue)
        {
            // Operator is typed object, so != compares references, and a new box of an equal value
            // is still assigned. Value is always replaced.
            if (Operator != newOperator)
            {
                Operator = newOperator;
            }

            Value = newValue;
        }
    }
}
