/*
 * Mutable pair of public integer fields, theValue and pos.
 */
namespace UiPath.Scheduler.Core.Schedulers.Cron
{
    #region Package UiPath.Scheduler.Core.Schedulers.Cron

    public class ValueSet
    {
        public int theValue;
        public int pos;
    }

    #endregion
}
