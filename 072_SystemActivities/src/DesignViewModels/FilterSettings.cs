/*
 * Maps each criterion to its OperatorSettings and answers lookups for a condition's operators and
 * value settings. Criterion values arrive either as Criteria or as raw values. Raw values go
 * through the shared CriteriaRepository, so the same instance that was used as the dictionary key
 * is found. A criterion with no entry falls back to the first entry the dictionary enumerates, so
 * lookups only throw when no settings have been added.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    internal class FilterSettings
    {
        private readonly CriteriaRepository _criteriaRepository;

        internal IDataSource CriteriaDataSource { get; init; }

        private Dictionary<Criteria, OperatorSettings> Operators { get; init; } = new();

        internal FilterSettings(CriteriaRepository criteriaRepository, IDataSource criteria)
        {
            _criteriaRepository = criteriaRepository;
            CriteriaDataSource = criteria;
        }

        public IDataSource GetOperatorSource(object criteriaValue)
        {
            var criteria = GetCriteria(criteriaValue);

            var op = GetOperator(criteria);

            return op.OperatorDataSource;
        }

        public object GetFirstOperator(object criteriaValue)
        {
            var criteria = GetCriteria(criteriaValue);

            var op = GetOperator(criteria);

            // Takes the first item of the operator data source as the default operator.
            return op.OperatorDataSource.Items[0].Value;
        }

        public void AddSettings(CriteriaBuilder criteriaBuilder)
        {
            // Dictionary.Add throws if the same criterion is registered twice.
            Operators.Add(criteriaBuilder.Criteria, criteriaBuilder.Operator);
        }

        public void AddSettings<U>(GenericCriteriaBuilder<U> genericCriteriaBuilder)
        {
            Operators.Add(genericCriteriaBuilder.Criteria, genericCriteriaBuilder.Operator);
        }

        public Criteria GetFirstCondition()
        {
            return Operators.Keys.First();
        }

        public ValueSettings GetSettings(object criteria, object op)
        {
            var operatorSettings = GetOperator(criteria);

            return operatorSettings.GetValues(op);
        }

        private OperatorSettings GetOperator(object criteriaValue)
        {
            var criteria = GetCriteria(criteriaValue);

            if (Operators.ContainsKey(criteria))
            {
                return Operators[criteria];
            }

            var firstCondition = Operators.First().Key;
            return Operators[firstCondition];
        }

        /// <summary>
        /// A null value becomes a fresh empty criterion. It only matches a key whose Value is null
        /// and whose IsEmpty is true.
        /// </summary>
        private Criteria GetCriteria(object criteriaValue)
        {
            if (criteriaValue is not Criteria criteria)
            {
                criteria = _criteriaRepository.GetCriteria(criteriaValue);
            }

            return criteria;
        }
    }
}
