/*
 * Runs database queries over a set of workflow files and gathers their streamed results into
 * in-memory collections. Each method passes query arguments and a callback to the adapter's Query;
 * the callback fills a list or dictionary that the method owns, batch by batch. The collection is
 * returned only after the awaited Query completes. Two of the methods send the same trigger query
 * and keep different parts of its results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    public static class IDataBaseAdapterExtensions
    {
        /// <summary>
        /// Builds a map from each invoking file name to the activity references found in it.
        /// Entries are added as each result chunk arrives, so the map is only complete once Query
        /// has finished.
        /// </summary>
        public static async Task<Dictionary<string, List<ActivityReference>>> TryGetAllActivityReferences(this IDataBaseAdapter _dataBaseQueryService, IReadOnlyCollection<string> workflows, CancellationToken cancellationToken)
        {
            Dictionary<string, List<ActivityReference>> references = new Dictionary<string, List<ActivityReference>>();

            await _dataBaseQueryService.Query(new QueryActivityReferencesArgs { Workflows = workflows },
                new DataBaseServiceCallArgs<QueryActivityReferencesResult>
                {
                    OnResultChunkReceived = batch =>
                    {
                        foreach (var queryActivityReferencesResult in batch)
                        {
                            // Dictionary.Add throws if two results carry the same InvokerFileName,
                            // so each invoker file must appear at most once across all batches.
                            references.Add(queryActivityReferencesResult.InvokerFileName, queryActivityReferencesResult.References);
                        }
                    },
                    CancellationToken = cancellationToken
                });

            return references;
        }

        /// <summary>
        /// Item1 of the returned tuple is true when any result reported an error, and Item2 is then
        /// null. Otherwise Item1 is false and Item2 holds every unwrapped model.
        /// </summary>
        public static async Task<Tuple<bool, IReadOnlyCollection<IWorkflowModel>>> TryGetWorkflowModels(this IDataBaseAdapter _dataBaseQueryService, IReadOnlyCollection<string> workflows, CancellationToken cancellationToken)
        {
            var workflowModels = new List<IWorkflowModel>();
            // Shared with the callback and set by any failing result, so one error anywhere
            // discards the whole result.
            bool hasErrors = false;
            await _dataBaseQueryService.Query(new QueryWorkflowModelArgs { Workflows = workflows },
                new DataBaseServiceCallArgs<QueryWorkflowModelResult>
                {
                    OnResultChunkReceived = batch =>
                    {
                        foreach (var queryWorkflowModelResult in batch)
                        {
                            if (!string.IsNullOrEmpty(queryWorkflowModelResult.Error))
                            {
                                hasErrors = true;
                                // Stops only the current batch; later batches still add models.
                                // Example: a batch of three with an error in the second adds the
                                // first model, skips the third and returns (true, null).
                                break;
                            }

                            // Each stored workflow model is unwrapped to IWorkflowModel before it
                            // is collected.
                            workflowModels.Add(queryWorkflowModelResult.WorkflowModel.Unwrap<IWorkflowModel>());
                        }
                    },
                    CancellationToken = cancellationToken
                });

            return hasErrors ? new Tuple<bool, IReadOnlyCollection<IWorkflowModel>>(true, null) : new Tuple<bool, IReadOnlyCollection<IWorkflowModel>>(false, workflowModels);
        }

        /// <summary>
        /// Sends the same trigger query as TryGetStartTriggers but keeps only the trigger model
        /// lists, flattened into one collection.
        /// </summary>
        public static async Task<IReadOnlyCollection<ITriggerModel>> TryGetLocalTriggers(this IDataBaseAdapter _dataBaseQueryService, IReadOnlyCollection<string> workflows, CancellationToken cancellationToken)
        {
            var triggerModels = new List<ITriggerModel>();

            await _dataBaseQueryService.Query(new QueryTriggerModelArgs()
            {
                Workflows = workflows
            },
            new DataBaseServiceCallArgs<QueryTriggerModelResult>
            {
                OnResultChunkReceived = batch =>
                {
                    // Results with no trigger models are skipped, because AddRange would throw on
                    // a null list.
                    foreach (var queryTriggerModelResult in batch.Where(r => r.TriggerModels != null))
                    {
                        triggerModels.AddRange(queryTriggerModelResult.TriggerModels);
                    }
                },
                CancellationToken = cancellationToken
            });

            return triggerModels;
        }

        /// <summary>
        /// Issues a fresh trigger query and keeps only the start-trigger lists; the trigger model
        /// lists in the same results are ignored.
        /// </summary>
        public static async Task<IReadOnlyCollection<IStartTriggersModel>> TryGetStartTriggers(this IDataBaseAdapter _dataBaseQueryService, IReadOnlyCollection<string> workflows, CancellationToken cancellationToken)
        {
            var startTriggersModels = new List<IStartTriggersModel>();

            await _dataBaseQueryService.Query(new QueryTriggerModelArgs { Workflows = workflows },
                                              new DataBaseServiceCallArgs<QueryTriggerModelResult>
                                              {
                                                  OnResultChunkReceived = batch =>
                                                  {
                                                      // Results whose start-trigger list is null are
                                                      // skipped, so workflows without start triggers add
                                                      // nothing.
                                                      foreach (var queryTriggerModelResult in batch.Where(r => r.StartTriggersModels != null))
                                                      {
                                                          startTriggersModels.AddRange(queryTriggerModelResult.StartTriggersModels);
                                                      }
                                                  },
                                                  CancellationToken = cancellationToken
                                              });
            return startTriggersModels;
        }
    }
}
