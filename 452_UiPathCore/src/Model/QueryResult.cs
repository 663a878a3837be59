/*
 * Immutable result page; TotalEntitiesNumber is passed in separately, so it can differ from the
 * number of items in Data.
 */
using System.Collections.Generic;

namespace UiPath.Core.Model
{
    public class QueryResult<T> where T: class
    {
        public QueryResult(IEnumerable<T> data, int totalNo)
        {
            Data = data;
            TotalEntitiesNumber = totalNo;
        }

        public IEnumerable<T> Data { get; private set; }

        public int TotalEntitiesNumber { get; private set; }
    }
}
