extern alias P084;

using System.Linq;
using P084::UiPath.IntelligentOCR.Activities.Utils;
using UiPath.DocumentProcessing.Contracts;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>The persistence ids of a scope's extractors and classifiers stay unique as activities are added, copied and removed.</summary>
    public class PersistenceIdGeneratorTests
    {
        [Fact]
        public void EnsureUniquePersistenceIds_GivesNewAndCopiedActivitiesTheirOwnIdsAndKeepsTheOthers()
        {
            var generator = new PersistenceIdGenerator();
            var first = new Activity("UIfirst");
            var unnamed = new Activity(null);
            generator.EnsureUniquePersistenceIds(new[] { first, unnamed });
            var copy = new Activity(first.PersistenceId);

            generator.EnsureUniquePersistenceIds(new[] { first, unnamed, copy });

            Assert.Equal("UIfirst", first.PersistenceId);
            Assert.Matches("^UI[0-9a-f]{32}$", unnamed.PersistenceId);
            Assert.NotEqual(first.PersistenceId, copy.PersistenceId);
            Assert.Equal(3, new[] { first, unnamed, copy }.Select(a => a.PersistenceId).Distinct().Count());
        }

        [Fact]
        public void EnsureUniquePersistenceIds_FreesTheIdsOfRemovedActivities()
        {
            var generator = new PersistenceIdGenerator();
            generator.EnsureUniquePersistenceIds(new[] { new Activity("UIgone") });
            generator.EnsureUniquePersistenceIds(new Activity[0]);

            var pasted = new Activity("UIgone");
            generator.EnsureUniquePersistenceIds(new[] { pasted });

            Assert.Equal("UIgone", pasted.PersistenceId);
        }

        private sealed class Activity : IPersistedActivity
        {
            public Activity(string id) => PersistenceId = id;

            public string PersistenceId { get; set; }
        }
    }
}
