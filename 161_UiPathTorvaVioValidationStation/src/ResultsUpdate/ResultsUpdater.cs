 /*
  * Merges a submitted result into the previously stored one and stamps versions and data sources
  * on what changed. The new version is the old logical document's data version plus one. Each new
  * field is matched to the old field with the same id: unchanged fields are taken from the old
  * data as they are, new or changed fields get the new version, and changed fields get a source
  * chosen by DetermineSource. Values are paired by position and their components are merged
  * recursively under the same rules. The document type keeps its old version and source unless its
  * value changed, in which case it becomes user input at the new version.
  */
 namespace UiPath.TorvaVio.ValidationStation.ResultsUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;

    using UiPath.DocumentProcessing.Contracts.Results;

    using UiPath.TorvaVio.Data.Extraction;
    using UiPath.TorvaVio.Data.Taxonomy;

    internal static class ResultsUpdater
    {
        public static ExtractedData UpdateResults(
            ExtractedData newResults,
            ExtractedData oldResults,
            DocumentTaxonomy taxonomy)
        {
            // With one side missing there is nothing to merge, so the other side is returned
            // untouched and no version is changed.
            if (newResults == null)
            {
                return oldResults;
            }

            if (oldResults == null)
            {
                return newResults;
            }

            var updatedLogicalDocument = UpdatePart(newResults.LogicalDocument, oldResults.LogicalDocument, taxonomy);

            // The overall version follows the logical document's data version. That is the old
            // version plus one, or the new document's own version when there was no old document.
            var newVersion = updatedLogicalDocument.DataVersion;

            return newResults.WithLogicalDocument(updatedLogicalDocument).WithVersion(newVersion);
        }

        private static LogicalDocument UpdatePart(
            LogicalDocument newPart,
            LogicalDocument oldPart,
            DocumentTaxonomy taxonomy)
        {
            if (oldPart == null)
            {
                return newPart;
            }

            // Example: an old document at version 3 gives version 4 to the document and to every
            // field, component or document type that changes in this submit.
            var newVersion = oldPart.DataVersion + 1;

            // The type is looked up by the new part's id, so the new document type's fields drive
            // the suggestion checks; its result is dereferenced without a null check.
            var documentType = taxonomy.FindDocumentType(newPart.DocumentTypeId);

            var updatedDataPoints = UpdateDataPoints(newPart.Fields, oldPart.Fields, newVersion, documentType.Fields).ToImmutableArray();

            var documentTypeStatus = DetermineDocumentTypeStatus(newPart, oldPart, newVersion);

            return newPart.WithStatus(documentTypeStatus.dataSource, documentTypeStatus.version, newVersion)
                          .WithDataPoints(updatedDataPoints);
        }

        /// <summary>
        /// Equal type values keep the old version and source; otherwise the type gets the new
        /// version with UserInput. The tuple is ordered (version, source), while WithStatus takes
        /// the source first.
        /// </summary>
        private static (int version, ResultsDataSource dataSource) DetermineDocumentTypeStatus(
            LogicalDocument newPart,
            LogicalDocument oldPart,
            int newVersion)
        {
            return EqualityUtils.AreValuesEqual(newPart.DocumentTypeField, oldPart.DocumentTypeField)
                       ? (oldPart.DocumentTypeDataVersion, oldPart.DocumentTypeSource)
                       : (newVersion, ResultsDataSource.UserInput);
        }

        private static IEnumerable<DataPoint> UpdateDataPoints(
            IReadOnlyList<DataPoint> newDataPoints,
            IReadOnlyList<DataPoint> oldDataPoints,
            int newVersion,
            ImmutableArray<Field> taxonomyFields)
        {
            foreach (var newDataPoint in newDataPoints)
            {
                // SingleOrDefault throws if the old list holds two fields with the same id. The
                // iterator is lazy, and callers materialize it with ToImmutableArray.
                var oldDataPoint = oldDataPoints.SingleOrDefault(f => f.FieldId == newDataPoint.FieldId);

                yield return UpdateDataPoint(newDataPoint, oldDataPoint, newVersion, taxonomyFields);
            }
        }

        private static DataPoint UpdateDataPoint(
            DataPoint newDataPoint,
            DataPoint oldDataPoint,
            int newVersion,
            ImmutableArray<Field> taxonomyFields)
        {
            // A field with no old counterpart is new: it keeps its own values and source and gets
            // the new version.
            if (oldDataPoint == null)
            {
                return newDataPoint.WithVersion(newVersion);
            }

            // Returning the old instance keeps its previous version and source, so untouched
            // fields are not restamped.
            if (EqualityUtils.AreDataPointsEqual(newDataPoint, oldDataPoint))
            {
                return oldDataPoint;
            }

            var values = UpdateValues(newDataPoint, oldDataPoint, newVersion, taxonomyFields);

            var dataSource = DetermineSource(newDataPoint, oldDataPoint, taxonomyFields);

            return newDataPoint.WithValues(values.ToImmutableArray()).WithDataSource(dataSource).WithVersion(newVersion);
        }

        /// <summary>
        /// True when a known single-value field had several old candidates and the new data holds
        /// exactly one, equal to the old first candidate. Example: old [A, B] and new [A] gives
        /// true, while new [B] gives false.
        /// </summary>
        private static bool IsAutomaticSuggestionSelection(
            DataPoint newDataPoint,
            DataPoint oldDataPoint,
            ImmutableArray<Field> taxonomyFields)
        {
            if (newDataPoint.Values.Length != 1)
            {
                return false;
            }

            var field = taxonomyFields.FirstOrDefault(f => string.Equals(f.FieldId, newDataPoint.FieldId, StringComparison.OrdinalIgnoreCase));

            if (field == null)
            {
                return false;
            }

            if (field.IsMultiValue || oldDataPoint.Values.Length <= 1)
            {
                return false;
            }

            var oldValue = oldDataPoint.Values.First();
            var newValue = newDataPoint.Values.Single();

            return EqualityUtils.AreValuesEqual(newValue, oldValue);
        }

        /// <summary>
        /// Applies only to old points with source External. Any new value count other than one, or
        /// an empty old point, counts as a change. The final comparison needs the External old
        /// point to hold exactly one value, since Single throws otherwise.
        /// </summary>
        private static bool IsChangedDefaultValue(DataPoint newDataPoint, DataPoint oldDataPoint)
        {
            if (oldDataPoint.DataSource != ResultsDataSource.External)
            {
                return false;
            }

            if (newDataPoint.Values.Length != 1)
            {
                return true;
            }

            if (oldDataPoint.Values.Length == 0)
            {
                return true;
            }

            var oldValue = oldDataPoint.Values.Single();
            var newValue = newDataPoint.Values.Single();

            return !EqualityUtils.AreValuesEqual(oldValue, newValue);
        }

        /// <summary>
        /// The checks apply in order: a new External source always wins, then a changed external
        /// default becomes UserInput, then picking the top suggestion gives Automatic. Otherwise an
        /// old Automatic source becomes UserInput, or Missing if the old point was flagged missing,
        /// and any other old source is kept. Both helper checks run before the first branch.
        /// </summary>
        private static ResultsDataSource DetermineSource(
            DataPoint newDataPoint,
            DataPoint oldDataPoint,
            ImmutableArray<Field> taxonomyFields)
        {
            var shouldUseAutomaticSourceForChange = IsAutomaticSuggestionSelection(newDataPoint, oldDataPoint, taxonomyFields);
            var shouldUseUserInputDueToChangeDefaultValue = IsChangedDefaultValue(newDataPoint, oldDataPoint);

            if (newDataPoint.DataSource == ResultsDataSource.External)
            {
                return ResultsDataSource.External;
            }

            if (shouldUseUserInputDueToChangeDefaultValue)
            {
                return ResultsDataSource.UserInput;
            }

            if (shouldUseAutomaticSourceForChange)
            {
                return ResultsDataSource.Automatic;
            }

            return oldDataPoint.DataSource == ResultsDataSource.Automatic
                       ? oldDataPoint.IsMissing ? ResultsDataSource.Missing : ResultsDataSource.UserInput
                       : oldDataPoint.DataSource;
        }

        private static IEnumerable<ExtractedValue> UpdateValues(
            DataPoint newDataPoint,
            DataPoint oldDataPoint,
            int newVersion,
            ImmutableArray<Field> taxonomyFields)
        {
            // Values are paired by index, so a reordered value is merged against whatever old
            // value sat at its position. A new value beyond the old count has no old components,
            // so all its components count as new. Only components are merged; the rest of each
            // value comes from the new data.
            for (var i = 0; i < newDataPoint.Values.Length; i++)
            {
                var newValue = newDataPoint.Values[i];

                // data point values - array bounds check

                var oldComponents = i >= oldDataPoint.Values.Length
                                        ? ImmutableArray<DataPoint>.Empty
                                        : oldDataPoint.Values[i].Components;

                // Components reuse UpdateDataPoints with the same version and taxonomy field list,
                // so component ids are looked up in the document type's fields as well.
                var updatedComponents = UpdateDataPoints(newValue.Components, oldComponents, newVersion, taxonomyFields);

                yield return newValue.WithComponents(updatedComponents.ToImmutableArray());
            }
        }
    }
}
