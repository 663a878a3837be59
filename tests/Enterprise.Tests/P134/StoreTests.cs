using System;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Data.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;
using Xunit;

namespace Enterprise.Tests.P134
{
    /// <summary>
    /// The group and membership stores over the program's own ApplicationDbContext, on SQLite in
    /// memory instead of SQL Server.
    /// </summary>
    public class StoreTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly ApplicationDbContext _db;
        private readonly Partition _partition = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization };
        private readonly ApplicationUser _user;

        public StoreTests()
        {
            _connection.Open();
            _db = NewContext();
            _db.Database.EnsureCreated();
            _db.Partitions.Add(_partition);
            _db.SaveChanges();
            _user = new ApplicationUser { UserName = "alice", NormalizedUserName = "ALICE", MasterPartitionId = _partition.Id, IsActive = true };
            _db.Users.Add(_user);
            _db.UserPartitions.Add(new UserPartition { UserId = _user.Id, PartitionId = _partition.Id });
            _db.SaveChanges();
        }

        private ApplicationDbContext NewContext() =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);

        public void Dispose()
        {
            _db.Dispose();
            _connection.Dispose();
        }

        private Task<Group> CreateGroupAsync(string name) =>
            new GroupStore(_db).CreateAsync(new Group { Id = Guid.NewGuid(), PartitionId = _partition.Id, Name = name });

        [Fact]
        public async Task CreateAsync_StoresGroupWithCreationTime()
        {
            var before = DateTime.UtcNow.AddSeconds(-1);

            var created = await CreateGroupAsync("Developers");

            Assert.Equal("Developers", created.Name);
            Assert.True(created.CreationTime >= before);
            Assert.Single(await new GroupStore(NewContext()).SearchByNameAsync(_partition.Id, "Dev"));
        }

        [Fact]
        public async Task CreateAsync_SameKeyTwice_IsConflict()
        {
            var group = await CreateGroupAsync("Ops");

            var ex = await Assert.ThrowsAsync<ConflictException>(() =>
                new GroupStore(_db).CreateAsync(new Group { Id = group.Id, PartitionId = _partition.Id, Name = "Ops2" }));
            Assert.Equal(UiPath.IdentityServer.Resources.Server.Resource.GroupCreateError, ex.Message);
        }

        [Fact]
        public async Task DeleteAsync_SoftDeletes_AndHidesTheGroup()
        {
            var group = await CreateGroupAsync("Temp");
            var store = new GroupStore(NewContext());

            Assert.True(await store.DeleteAsync(_partition.Id, group.Id));

            Assert.Null(await new GroupStore(NewContext()).GetAsync(_partition.Id, group.Id));
            Assert.False(await new GroupStore(NewContext()).DeleteAsync(_partition.Id, group.Id));
            Assert.True(NewContext().Groups.IgnoreQueryFilters().Single(g => g.Id == group.Id).IsDeleted);
        }

        [Fact]
        public async Task UpdateAsync_UnknownGroup_IsConflictNamingIt()
        {
            var id = Guid.NewGuid();

            var ex = await Assert.ThrowsAsync<ConflictException>(() =>
                new GroupStore(_db).UpdateAsync(new Group { Id = id, PartitionId = _partition.Id, Name = "x" }));

            Assert.Equal(string.Format(UiPath.IdentityServer.Resources.Server.Resource.GroupNotFound, id, _partition.Id), ex.Message);
        }

        [Fact]
        public async Task SearchAndValidate_RejectBadInput()
        {
            var store = new GroupStore(_db);
            var group = await CreateGroupAsync("Admins");

            await Assert.ThrowsAsync<ArgumentException>(() => store.SearchByNameAsync(_partition.Id, "A", skip: -1));
            await Assert.ThrowsAsync<ConflictException>(() => store.GetByNameAsync(_partition.Id, ""));
            Assert.True(await store.ValidateAllGroupsInPartitionAsync(_partition.Id, new[] { group.Id }));
            Assert.False(await store.ValidateAllGroupsInPartitionAsync(_partition.Id, new[] { group.Id, group.Id }));
        }

        [Fact]
        public async Task AddUserToGroupsAsync_AddsOnlyNewMemberships()
        {
            var first = await CreateGroupAsync("A");
            var second = await CreateGroupAsync("B");
            var store = new UserGroupStore(_db);

            await store.AddUserToGroupsAsync(_partition.Id, _user.Id, new[] { first.Id });
            await store.AddUserToGroupsAsync(_partition.Id, _user.Id, new[] { first.Id, second.Id });

            var groups = await new UserGroupStore(NewContext()).GetGroupsForUserAsync(_partition.Id, _user.Id);
            Assert.Equal(new[] { first.Id, second.Id }.OrderBy(g => g), groups.OrderBy(g => g));
            Assert.True(await store.IsUserMemberInAllGroupsAsync(_user.Id, new[] { first.Id, second.Id }));
        }

        [Fact]
        public async Task AddUsersToGroupAsync_UserOutsideThePartition_IsConflict()
        {
            var group = await CreateGroupAsync("C");

            var ex = await Assert.ThrowsAsync<ConflictException>(() =>
                new UserGroupStore(_db).AddUsersToGroupAsync(_partition.Id, group.Id, new[] { Guid.NewGuid() }));

            Assert.Equal(UiPath.IdentityServer.Resources.Server.Resource.GroupMembershipCreateError, ex.Message);
        }

        [Fact]
        public async Task RemoveUserFromGroupsAsync_RemovesTheMemberships()
        {
            var group = await CreateGroupAsync("D");
            var store = new UserGroupStore(_db);
            await store.AddUserToGroupsAsync(_partition.Id, _user.Id, new[] { group.Id });

            await store.RemoveUserFromGroupsAsync(_partition.Id, _user.Id, new[] { group.Id });

            Assert.Empty(await new UserGroupStore(NewContext()).GetGroupsForUserAsync(_partition.Id, _user.Id));
        }
    }
}
