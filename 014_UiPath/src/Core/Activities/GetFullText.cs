/*
 * Reads the full text of a target element asynchronously. ExecuteAsyncWithResult resolves the
 * element through Target, scrapes it with the Score method, and yields the scraped string, which
 * OutputResult writes to the untyped Text output.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class GetFullText : TargetAsyncActivity<string>
    {
        [Category("Output")]
        public OutArgument Text { get; set; }

        [Category("Options")]
        public bool IgnoreHidden { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Text is an untyped OutArgument, so its runtime argument has to be registered
            // explicitly under the name "Text".
            metadata.CacheOutArgument(Text, "Text");
        }

        protected override void OutputResult(AsyncCodeActivityContext context, string result)
        {
            context.SetOutArgument(Text, result);
        }

        protected override Task<string> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            ScrapeOptions options = new ScrapeOptions
            {
                ScrapingMethod = ScrapingMethod.Score,
                IgnoreHidden = IgnoreHidden
            };

            // The cancellation token reaches only the element lookup. Scrape runs in the
            // continuation with no token, so it is not interrupted once started.
            return Target.GetElementAsync(context, cancellationToken)
                .Then(element =>
                {
                    var scrapeResult = element.Scrape(options);
                    return scrapeResult.Text;
                });
        }
    }
}
