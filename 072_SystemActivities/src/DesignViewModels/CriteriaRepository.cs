/*
 * Interns criteria. For a non-null value it returns the stored Criteria whose value has the same
 * runtime type and is Equals to it, or creates and stores a new one. Equal values therefore share
 * one instance, which Criteria's reference-based equality needs.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    internal class CriteriaRepository
    {
        private readonly HashSet<Criteria> _criterias = new HashSet<Criteria>();

        internal Criteria GetCriteria(object value)
        {
            if (value == null)
            {
                // Null is not stored; each call returns a fresh empty criterion.
                return Criteria.Empty();
            }

            var type = value.GetType();

            foreach (var nextCriteria in _criterias)
            {
                if (nextCriteria.Value.GetType() == type
                    && value.Equals(nextCriteria.Value))
                {
                    return nextCriteria;
                }
            }

            var newCriteria = new Criteria(value);
            _criterias.Add(newCriteria);

            return newCriteria;
        }
    }
}
