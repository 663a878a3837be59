/*
 * Scrapes structured data from a target UI element, page by page, into a DataTable.
 * ExecuteAsyncWithResult reads all arguments, resolves the target and both finder delegates, and
 * tags the metadata with a fresh session id before starting a background loop. Inside that loop,
 * ExtractPageData appends one page's rows and CropResults trims the table to the limit. ClickNext
 * then moves to the next page, as long as a next-link selector is set and the link is usable.
 * OutputResult writes the finished table back to the DataTable argument.
 */
using System;
using System.Data;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;

namespace UiPath.Core.Activities
{
    public class ExtractData : TargetAsyncActivity<DataTable>
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> ExtractMetadata { get; set; }

        [Category("Options")]
        public InArgument<int> MaxNumberOfResults { get; set; }

        [Category("Output")]
        [RequiredArgument]
        public InOutArgument<DataTable> DataTable { get; set; }

        [Category("Options")]
        public InArgument<string> NextLinkSelector { get; set; }

        [Category("Options")]
        [RequiredArgument]
        public InArgument<int> DelayBetweenPagesMS { get; set; }

        public ExtractData()
        {
            // Defaults are a limit of 100 rows and a 300 ms pause after each next-page click. A
            // limit of zero or below disables the limit, both in the loop and in CropResults.
            MaxNumberOfResults = 100;
            DelayBetweenPagesMS = 300;
        }

        protected override Task<DataTable> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            Guid sessionId = Guid.NewGuid();
            string metadata = ExtractMetadata.Get(context);
            // Rows are appended to a table that the caller passes in; a new table is created only
            // when the argument holds null.
            DataTable dt = DataTable.Get(context);
            if (dt == null)
                dt = new DataTable();

            XmlDocument xml = new XmlDocument();
            int maxResults = MaxNumberOfResults.Get(context);
            int delay = DelayBetweenPagesMS.Get(context);
            string nextLinkSelector = NextLinkSelector.Get(context);

            // set unique ID for extraction session
            xml.LoadXml(metadata);
            // The metadata's root element gets a session_id_attr holding a new Guid on every run,
            // so each execution sends a different id to ExtractData.
            xml.DocumentElement.SetAttribute("session_id_attr", sessionId.ToString());
            metadata = xml.OuterXml;

            // 30000 ms is passed as the default for Target.TimeoutMS. The same timeout bounds how
            // long a page may keep returning the same content in ExtractPageData.
            int timeout = context.GetValueOrDefault<int>(Target.TimeoutMS, 30000);
            UiElement parentElement = Target.GetBaseElement(context, cancellationToken);
            string selector = string.Empty;

            // A selector that is unset or has no expression stays empty and is passed to
            // GetFindMethod as is.
            if (Target.Selector != null && Target.Selector.Expression != null)
                selector = Target.Selector.Get(context);

            // Both finders are built here, before the task starts, so the background loop only
            // calls the returned delegates and never touches the context.
            var pageFindMethod = Target.GetFindMethod(context, cancellationToken, parentElement, selector);
            var nextLinkFindMethod = Target.GetFindMethod(context, cancellationToken, parentElement, nextLinkSelector);

            return Task.Factory.StartNew(() =>
                        {
                            // The body runs at least once, so the first page is always extracted.
                            // For example, with a limit of 100 and pages of 40 rows, the loop
                            // stops after the third page, once 120 rows have been cropped to 100.
                            do
                            {
                                if (cancellationToken.IsCancellationRequested || !ExtractPageData(dt, metadata, timeout, pageFindMethod, cancellationToken))
                                    break;

                                // remove all items over the limit
                                CropResults(dt, maxResults);

                                // extraction limit breached, stop
                                if (maxResults > 0 && dt.Rows.Count >= maxResults)
                                    break;
                            }
                            while (!string.IsNullOrWhiteSpace(nextLinkSelector) && ClickNext(nextLinkFindMethod, delay, cancellationToken));
                            return dt;
                        }
            );
        }

        protected override void OutputResult(AsyncCodeActivityContext context, DataTable result)
        {
            DataTable.Set(context, result);
        }

        /// <summary>
        /// Extracts the current page and appends its rows. It keeps retrying while the page reports
        /// the same session with no rows, which it treats as content not yet reloaded. findMethod
        /// runs again on every pass, so a reloaded page gives a fresh element.
        /// ActivityTimeoutException is thrown once that state lasts longer than timeout
        /// milliseconds. Cancellation breaks out of the loop and still returns true.
        /// </summary>
        private bool ExtractPageData(DataTable dt, string metadata, int timeout, Func<UiElement> findMethod, CancellationToken cancellationToken)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            bool sameContentFound;
            do
            {
                UiElement element = findMethod();
                sw.Start();
                if (cancellationToken.IsCancellationRequested)
                    break;

                string extractedData = element.ExtractData(metadata);
                XmlDocument data = new XmlDocument();
                data.LoadXml(extractedData);
                // Each extract/row becomes one DataRow. A column is created the first time its
                // name appears, so later pages can add columns, and earlier rows then hold DBNull
                // in them.
                foreach (XmlNode row in data.SelectNodes("extract/row"))
                {
                    DataRow dataRow = dt.NewRow();

                    foreach (XmlNode cell in row.SelectNodes("./column"))
                    {
                        string name = cell.Attributes["name"].Value;
                        if (!dt.Columns.Contains(name))
                            dt.Columns.Add(name);

                        dataRow[name] = cell.InnerText;
                    }

                    dt.Rows.Add(dataRow);
                }
                string sessionStatus = data.DocumentElement.GetAttribute("same-session-encountered");
                // Retry only when this pass produced no rows and the root carries
                // same-session-encountered set to "1". Any rows, or an absent or different flag,
                // end the loop after this pass.
                sameContentFound = data.SelectNodes("extract/row").Count == 0 && !string.IsNullOrWhiteSpace(sessionStatus) && sessionStatus.Equals("1");

                // same content has been found and the waiting time has exceeded the timeout => throw exception
                // else wait for 1 second and hope that the app will reload the page with some data
                if (sameContentFound && sw.ElapsedMilliseconds > timeout)
                {
                    sw.Stop();
                    throw new ActivityTimeoutException();
                }
                // Every pass, including the last one, is followed by a one-second pause.
                Thread.Sleep(1000);
            } while (sameContentFound);

            sw.Stop();
            return true;
        }

        /// <summary>
        /// Returns true only after clicking a next link that exists, is valid, is not marked
        /// disabled as 1, and whose injected style check does not answer "false". If any of these
        /// checks fails, paging ends.
        /// </summary>
        private bool ClickNext(Func<UiElement> findMethod, int delay, CancellationToken cancellationToken)
        {
            UiElement nextLink = findMethod();

            if (nextLink == null)
                return false;

            nextLink.ClippingRegion = null;
            // Ties the element's own cancel check to the token, so the element's later operations
            // see the activity's cancellation requests.
            nextLink.Cancel += delegate (out bool cancel) { cancel = cancellationToken.IsCancellationRequested; };

            // small auto-wait in case something is loading
            if (!nextLink.IsValid())
                return false;

            if (nextLink.Attributes.Contains("disabled") && Int32.Parse((string)nextLink.Get("disabled", false)) == 1)
                return false;

            var isVisibleFromStyle = nextLink.InjectAndRunJS(Properties.Resources.IsVisibleFromStyle, string.Empty);
            if (!string.IsNullOrWhiteSpace(isVisibleFromStyle) && isVisibleFromStyle.Equals("false"))
                return false;

            nextLink.Click();

            // give it some time to load
            Thread.Sleep(delay);

            return true;
        }

        /// <summary>
        /// Drops rows from the end until at most maxResults remain, keeping the earliest rows. For
        /// example, 130 rows with a limit of 100 removes indices 129 down to 100. Here cols counts
        /// rows.
        /// </summary>
        private void CropResults(DataTable dt, int maxResults)
        {
            if (maxResults <= 0) return;

            var cols = dt.Rows.Count;

            while (cols > maxResults)
            {
                dt.Rows.RemoveAt(--cols);
            }
        }
    }
}
