// Stand-in for the TinyCsvParser library: mapping of columns (by index) to an entity's string properties.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace TinyCsvParser.Mapping
{
    public interface ICsvMapping<TEntity>
    {
        CsvMappingResult<TEntity> Map(string[] values, int rowIndex);
    }

    public abstract class CsvMapping<TEntity> : ICsvMapping<TEntity> where TEntity : class, new()
    {
        private readonly List<(int Index, PropertyInfo Property)> _columns = new List<(int, PropertyInfo)>();

        protected CsvMapping()
        {
        }

        /// <summary>Column columnIndex fills the property; a column the row lacks leaves it unset.</summary>
        protected void MapProperty<TProperty>(int columnIndex, Expression<Func<TEntity, TProperty>> property)
        {
            var member = (MemberExpression)property.Body;
            _columns.Add((columnIndex, (PropertyInfo)member.Member));
        }

        public CsvMappingResult<TEntity> Map(string[] values, int rowIndex)
        {
            var entity = new TEntity();
            foreach (var (index, property) in _columns)
            {
                if (index < values.Length)
                    property.SetValue(entity, Convert.ChangeType(values[index], property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }

            return new CsvMappingResult<TEntity> { RowIndex = rowIndex, Result = entity };
        }
    }
}
