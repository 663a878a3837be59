using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Executor.Debugger;
using UiPath.Executor.Debugger.Locals.Models;
using UiPath.Executor.Debugger.Wrappers;
using Xunit;

namespace Enterprise.Tests.P123
{
    /// <summary>
    /// The records that a run of a sequence sends, in the order that the runtime tracks them.
    /// </summary>
    public class PreviousPropertiesTrackingTests
    {
        private static readonly Guid Instance = Guid.NewGuid();

        private class Scheduled : IActivityScheduledRecord
        {
            public (Guid InstanceId, string ActivityId) Parent { get; set; }
            public (Guid InstanceId, string ActivityId) Child { get; set; }
            public (Guid InstanceId, string ActivityId) GetActivtiyId() => Parent;
            public (Guid InstanceId, string ActivityId) GetChildId() => Child;
        }

        private class StateRecord : IActivityStateRecord
        {
            public Guid InstanceId { get; set; } = Instance;
            public string State { get; set; }
            public string ActivityId { get; set; }
            public (Guid InstanceId, string ActivityId) GetActivtiyId() => (InstanceId, ActivityId);
        }

        private readonly PreviousPropertiesTracking _tracking = new();
        private readonly Dictionary<string, LazyObjectDescription> _names = new();
        private readonly Dictionary<string, LazyObjectDescription> _arguments = new();

        private LazyObjectDescription Name(string id) => _names.TryGetValue(id, out var d) ? d : _names[id] = new LazyObjectDescription { Name = "DisplayName" };
        private LazyObjectDescription Argument(string id) => _arguments.TryGetValue(id, out var d) ? d : _arguments[id] = new LazyObjectDescription { Name = "Text" };

        private IEnumerable<LazyObjectDescription> Schedule(string parent, string child)
        {
            var handed = _tracking.HandleScheduledRecord(new Scheduled { Parent = (Instance, parent), Child = (Instance, child) }, out var properties);
            Assert.Equal(handed, properties != null);
            return properties;
        }

        private IEnumerable<LazyObjectDescription> Track(string id, string state, Guid? instance = null)
        {
            var record = new StateRecord { ActivityId = id, State = state, InstanceId = instance ?? Instance };
            var handed = _tracking.HandleTrackRecord(record,
                () => new[] { Argument(id) },
                () => new[] { new LazyObjectDescription { Name = "Other" }, Name(id) },
                out var properties);
            Assert.Equal(handed, properties != null);
            return properties;
        }

        [Fact]
        public void EachStepsArgumentsAndNameAreHandedOutWhenTheNextStepStartsOrItsContainerEnds()
        {
            Assert.Null(Track("1", "Executing"));
            // The sequence starting its first child hands out the sequence's own name.
            Assert.Equal(new[] { Name("1") }, Schedule("1", "1.1"));
            Assert.Null(Track("1.1", "Executing"));
            Assert.Null(Track("1.1", "Closed"));
            Assert.Equal(new[] { Argument("1.1"), Name("1.1") }, Schedule("1", "1.2"));
            Assert.Null(Track("1.2", "Executing"));
            Assert.Null(Track("1.2", "Closed"));
            // The sequence closing hands out its last child's.
            Assert.Equal(new[] { Argument("1.2"), Name("1.2") }, Track("1", "Closed"));
        }

        [Fact]
        public void AContainerThatStartsTwoChildrenAtOnceIsOpenedOnce()
        {
            Track("1", "Executing");
            Assert.Equal(new[] { Name("1") }, Schedule("1", "1.1"));
            // A parallel starting its second branch: no step has closed since the first started.
            Assert.Null(Schedule("1", "1.2"));
            Track("1.1", "Executing");
            Track("1.1", "Closed");
            Track("1.2", "Executing");
            Track("1.2", "Closed");
            Assert.Equal(new[] { Argument("1.2"), Name("1.2") }, Track("1", "Closed"));
        }

        [Fact]
        public void RescheduledStepAndAnotherWorkflowsStepHandOutNothing()
        {
            Track("1", "Executing");
            Schedule("1", "1.1");
            Track("1.1", "Executing");
            Track("1.1", "Closed");
            // A loop scheduling the same child again.
            Assert.Empty(Schedule("1", "1.1"));

            Track("1.1", "Executing");
            Track("1.1", "Closed");
            Assert.Empty(Track("2", "Closed", Guid.NewGuid()));
        }
    }
}
