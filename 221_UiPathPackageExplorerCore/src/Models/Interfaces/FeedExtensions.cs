/*
 * Helpers that compare feeds by name and source and turn a feed's flags into a sort rank.
 */
namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public static class FeedExtensions
    {
        /// <summary>
        /// Only Name and Source are compared with ordinal string equality, so IsEnabled does not
        /// affect a match.
        /// </summary>
        public static bool IsMatching(this IFeedBase thisFeed, IFeedBase feed)
        {
            return feed.Name == thisFeed.Name && feed.Source == thisFeed.Source;
        }

        /// <summary>
        /// The checks run in order, so a feed that is both machine-wide and governed ranks 0, and a
        /// feed with none of the flags ranks 3.
        /// </summary>
        public static int ToOrderNumber(this IFeed feed)
        {
            if (feed.IsMachineWide)
            {
                return 0;
            }

            if (feed.IsGoverned)
            {
                return 1;
            }

            if (feed.IsTemporary)
            {
                return 2;
            }

            return 3;
        }
    }
}
