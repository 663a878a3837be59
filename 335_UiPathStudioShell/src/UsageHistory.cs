using System;

namespace UiPath.Studio.Shell
{
    public class UsageHistory
    {
        public DateTime? FirstStudioLaunch { get; set; }

        public DateTime? LastStudioUseDay { get; set; }

        public DateTime? NextNpsDate { get; set; }

        public int NumberOfDistinctUsageDays { get; set; }

        public bool AllowShowIntro { get; set; } = true;
    }
}
