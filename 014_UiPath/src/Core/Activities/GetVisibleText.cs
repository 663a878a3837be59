/*
 * Scrapes the visible text of a target element with the Visible method. ExecuteAsyncWithResult
 * resolves the element and scrapes it into a ScrapeResult. OutputResult then splits that result
 * into the untyped Text output and the WordsInfo list.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class GetVisibleText : TargetAsyncActivity<ScrapeResult>, IScrapeActivity
    {
        [Category("Output")]
        public OutArgument Text { get; set; }

        [Category("Output")]
        public OutArgument<IEnumerable<TextInfo>> WordsInfo
        {
            get;
            set;
        }

        [Category("Options")]
        [DefaultValue(null)]
        public InArgument<string> Separators { get; set; }

        [Category("Options")]
        public bool FormattedText { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Text is untyped, so its runtime argument is registered explicitly under the name
            // "Text".
            metadata.CacheOutArgument(Text, "Text");
        }

        protected override void OutputResult(AsyncCodeActivityContext context, ScrapeResult result)
        {
            context.SetOutArgument(Text, result.Text);
            WordsInfo.Set(context, result.TextInfo);
        }

        protected override Task<ScrapeResult> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            ScrapeOptions options = new ScrapeOptions
            {
                ScrapingMethod = ScrapingMethod.Visible,
                ExtractInfo = WordsInfo != null && WordsInfo.Expression != null,
                FormattedText = FormattedText
            };

            // Separators overrides the option only when it evaluates to a non-null string;
            // otherwise the ScrapeOptions default is kept.
            if (Separators.Get(context) != null)
            {
                options.Separators = Separators.Get(context);
            }

            return Target.GetElementAsync(context, cancellationToken)
                .Then(element =>
                {
                    var scrapeResult = element.Scrape(options);

                    // A null or empty first scrape triggers exactly one retry with the same
                    // options. The second result is returned even if it is still empty.
                    if (string.IsNullOrEmpty(scrapeResult.Text))
                    {
                        scrapeResult = element.Scrape(options);
                    }

                    return scrapeResult;
                });
        }
    }
}
