/*
 * Builds one page of results from a query or sequence: it counts the full set, fetches a slice,
 * maps it through AutoMapper to TResult, and derives page metadata in the constructor. Page-number
 * callers use Paging, PagingSync and FilterPaging; offset callers use the PagingSkipTake variants,
 * which turn skip and top into a page number first. AsPagingResponse reshapes the finished model
 * into the DTO returned to clients.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using UiPath.TestManagementHub.Common.DTOs;
using AutoMapper;

namespace UiPath.TestManagementHub.Common.Paging
{
    public class PagingModel<TResult>
    {
        public PagingModel(int totalItems, int pageSize, int currentPage, IEnumerable<TResult> results)
        {
            MaxPageSize = pageSize;
            CurrentPage = currentPage;
            TotalItems = totalItems;
            // Rounds up so a partial last page counts: 25 items at size 10 give 3 pages, and 0
            // items give 0 pages; pageSize must be positive.
            TotalPages = (int)Math.Ceiling(TotalItems / ((double)MaxPageSize));
            Items = results;
            // False on page 1 and also when the page lies beyond the last one, so page 5 of 3
            // reports no previous page.
            HasPreviousPage = CurrentPage > 1 && !(CurrentPage > TotalPages);
            // With zero items TotalPages is 0, so page 1 has neither a next nor a previous page.
            HasNextPage = CurrentPage < TotalPages;
        }

        [JsonProperty(PropertyName = "totalPages")]
        public int TotalPages { get; set; }
        [JsonProperty(PropertyName = "totalItems")]
        public int TotalItems { get; set; }
        [JsonProperty(PropertyName = "currentPage")]
        public int CurrentPage { get; set; }
        [JsonProperty(PropertyName = "maxPageSize")]
        public int MaxPageSize { get; set; }
        public IEnumerable<TResult> Items { get; set; }
        [JsonProperty(PropertyName = "hasPreviousPage")]
        public bool HasPreviousPage { get; set; }
        [JsonProperty(PropertyName = "hasNextPage")]
        public bool HasNextPage { get; set; }

        /// <summary>
        /// Returned is the count on this page, not the total; for example the last page of 25 items
        /// at size 10 returns 5 while Total stays 25.
        /// </summary>
        public PagingModelDto<TResult> AsPagingResponse()
        {
            return new PagingModelDto<TResult>()
            {
                Data = Items.ToList(),
                Paging = new PagingModelDto<TResult>.PagingDto()
                {
                    Total = TotalItems,
                    Page = CurrentPage,
                    Pages = TotalPages,
                    PageSize = MaxPageSize,
                    Returned = Items.Count(),
                    PreviousPage = HasPreviousPage,
                    NextPage = HasNextPage
                }
            };
        }
        public static async Task<PagingModel<TResult>> Paging<TEntity>(IMapper mapper, IQueryable<TEntity> allItems, int pageSize, int currentPage, CancellationToken ct = default)
        {
            // The count runs over the unsliced query before the slice is fetched, so TotalItems is
            // the full match count; the two are separate queries.
            int totalItems = await allItems.CountAsync(ct);
            IQueryable<TEntity> filteredQuery = FilterPaging(allItems, pageSize, currentPage);
            List<TEntity> filteredResult = await filteredQuery.ToListAsync(ct);

            // The constructor receives the requested page size, not how many rows came back.
            return new PagingModel<TResult>(totalItems, pageSize, currentPage, mapper.Map<IEnumerable<TResult>>(filteredResult));
        }

        public static PagingModel<TResult> PagingSync<TEntity>(IMapper mapper, IQueryable<TEntity> allItems, int pageSize, int currentPage)
        {
            int totalItems = allItems.Count();
            IQueryable<TEntity> filteredQuery = FilterPaging(allItems, pageSize, currentPage);
            List<TEntity> filteredResult = filteredQuery.ToList();

            return new PagingModel<TResult>(totalItems, pageSize, currentPage, mapper.Map<IEnumerable<TResult>>(filteredResult));
        }

        public static IQueryable<TEntity> FilterPaging<TEntity>(IQueryable<TEntity> allItems, int pageSize, int currentPage)
        {
            // Page numbers are 1-based: page 3 at size 10 skips 20 rows and takes 10.
            return allItems
                        .Skip((currentPage - 1) * pageSize)
                        .Take(pageSize);
        }
        /// <summary>
        /// Offset-based: skip and top become a 1-based page by rounding skip/top up, so skip 20,
        /// top 10 gives page 3 and skip 25, top 10 gives page 4; top must be positive.
        /// </summary>
        public static async Task<PagingModel<TResult>> PagingSkipTakeAsync<TEntity>(IMapper mapper, IQueryable<TEntity> allItems, int top, int skip, CancellationToken ct = default)
        {
            int page = (int)Math.Ceiling(skip / (double)top) + 1;

            int totalItems = await allItems.CountAsync(ct);
            IQueryable<TEntity> filteredQuery = allItems
                        .Skip(skip)
                        .Take(top);

            List<TEntity> filteredResult = await filteredQuery.ToListAsync(ct);

            return new PagingModel<TResult>(totalItems, top, page, mapper.Map<IEnumerable<TResult>>(filteredResult));
        }

        /// <summary>
        /// Expects allItems to be already sliced and totalItems to come from the caller; every
        /// element is mapped with no further skipping.
        /// </summary>
        public static PagingModel<TResult> PagingSkipTake<TEntity>(IMapper mapper, IEnumerable<TEntity> allItems, int top, int skip, int totalItems, CancellationToken ct = default)
        {
            int page = (int)Math.Ceiling(skip / (double)top) + 1;

            return new PagingModel<TResult>(totalItems, top, page, mapper.Map<IEnumerable<TResult>>(allItems));
        }

        /// <summary>
        /// Synchronous form of PagingSkipTakeAsync over a query, with the same page-number
        /// derivation.
        /// </summary>
        public static PagingModel<TResult> PagingSkipTake<TEntity>(IMapper mapper, IQueryable<TEntity> allItems, int top, int skip, CancellationToken ct = default)
        {
            int page = (int)Math.Ceiling(skip / (double)top) + 1;
            int totalItems = allItems.Count();

            IQueryable<TEntity> filteredQuery = allItems
                        .Skip(skip)
                        .Take(top);

            List<TEntity> filteredResult = filteredQuery.ToList();

            return new PagingModel<TResult>(totalItems, top, page, mapper.Map<IEnumerable<TResult>>(filteredResult));
        }

        /// <summary>
        /// allItems is enumerated twice, once to count and once to slice, so it must yield the same
        /// items each time.
        /// </summary>
        public static PagingModel<TResult> PagingSkipTake<TEntity>(IMapper mapper, IEnumerable<TEntity> allItems, int top, int skip)
        {
            int page = (int)Math.Ceiling(skip / (double)top) + 1;
            int totalItems = allItems.Count();

            List<TEntity> filteredResult = allItems
                        .Skip(skip)
                        .Take(top).ToList();

            return new PagingModel<TResult>(totalItems, top, page, mapper.Map<IEnumerable<TResult>>(filteredResult));
        }
    }
}
