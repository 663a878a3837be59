/*
 * Builds the predicate that finds an existing heatmap row. A CSV heatmap matches on data source
 * alone, so a lookup for any range type finds the same row. Every other source must also match on
 * range type.
 */
using System;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.Heatmap.Domain;

public class HeatmapKey : ILogicCompositeKey<HeatmapEntity>
{
    public HeatmapKey(DataSourceType dataSource, DateRangeType rangeType)
    {
        this.DataSource = dataSource;
        this.RangeType = rangeType;
    }
        
    public DataSourceType DataSource { get; set; }
    public DateRangeType RangeType { get; set; }

    public Expression<Func<HeatmapEntity, bool>> GetLogicPredicate()
    {
        if (this.DataSource == DataSourceType.CSV)
        {
            // Both sides are cast to int, so the expression tree holds a plain integer comparison
            // instead of an enum one.
            return entity => ((int)entity.DataSource == ((int)this.DataSource));
        }
        return entity => ((int)entity.DataSource == ((int)this.DataSource)) && ((int)entity.RangeType == ((int)this.RangeType));
    }
}
