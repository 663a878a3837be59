/*
 * Rebuilds a tree of DataPoints whose ExtractedValues hold further DataPoints as components,
 * applying one callback to each data point and another to each value. Children are rebuilt first;
 * then the callback gets the original node, and its result has its children replaced by the
 * rebuilt ones.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class DataPointsCrawler
    {
        internal static ImmutableArray<DataPoint> ChangeDataPoints(ImmutableArray<DataPoint> dataPoints,
            Func<DataPoint, DataPoint> doOnDataPoint,
            Func<ExtractedValue, ExtractedValue> doOnExtractedValue)
        {
            return dataPoints.Select(dp => ChangeDataPoint(dp, doOnDataPoint, doOnExtractedValue)).ToImmutableArray();
        }

        private static ImmutableArray<ExtractedValue> ChangeExtractedValues(ImmutableArray<ExtractedValue> extractedValues,
            Func<DataPoint, DataPoint> doOnDataPoint,
            Func<ExtractedValue, ExtractedValue> doOnExtractedValue)
        {
            return extractedValues.Select(v => ChangeExtractedValue(v, doOnDataPoint, doOnExtractedValue)).ToImmutableArray();
        }

        private static DataPoint ChangeDataPoint(DataPoint dataPoint,
            Func<DataPoint, DataPoint> doOnDataPoint,
            Func<ExtractedValue, ExtractedValue> doOnExtractedValue)
        {
            var newValues = ChangeExtractedValues(dataPoint.Values, doOnDataPoint, doOnExtractedValue);
            // Whatever values doOnDataPoint sets are overwritten here, so the callback cannot
            // change children; it also sees the old values, not the rebuilt ones.
            var newDataPoint = doOnDataPoint(dataPoint).WithValues(newValues);
            return newDataPoint;
        }

        internal static ExtractedValue ChangeExtractedValue(ExtractedValue extractedValue,
            Func<DataPoint, DataPoint> doOnDataPoint,
            Func<ExtractedValue, ExtractedValue> doOnExtractedValue)
        {
            // Recursion ends at values with no components, since an empty array maps to an empty
            // one.
            var newComponents =  ChangeDataPoints(extractedValue.Components, doOnDataPoint, doOnExtractedValue);
            var newExtractedValue = doOnExtractedValue(extractedValue).WithComponents(newComponents);
            return newExtractedValue;
        }
    }
}
