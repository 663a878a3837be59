using System;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P091;

public class NoteEntity : BaseGuidEntity
{
    public string Text { get; set; }
}

public class CreateNote : CommandBase
{
    public string Text { get; set; }
}

public class NotesDbContext(IContextPropertiesProvider properties, DbContextOptions options) : DbContextBase(properties, options)
{
    public DbSet<NoteEntity> Notes { get; set; }
}

public class NoteService(IDbContextProvider<NotesDbContext> context, IServiceUtilities<NoteService> serviceUtilities)
    : BaseEntityWithIdService<NotesDbContext, NoteEntity, string>(context, serviceUtilities)
{
    public async Task<Guid> CreateAsync(CreateNote command) => (await CreateEntityAsync(command)).Id;

    public async Task<string> GetAsync(Guid id) => MapToDto(await FindEntityByIdAsync(id));
}

public class EntityServiceTests
{
    [Fact]
    public async Task Entity_is_found_by_its_guid_id_and_a_missing_id_is_not_found()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var services = TmhTestServices.Create(mc =>
        {
            mc.CreateMap<CreateNote, NoteEntity>();
            mc.CreateMap<NoteEntity, string>().ConvertUsing(note => note.Text);
        });
        services.AddScoped(s => new NotesDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(connection).Options));
        services.AddScoped<NoteService>();
        using var scope = services.BuildServiceProvider().CreateScope();
        scope.ServiceProvider.GetRequiredService<NotesDbContext>().Database.EnsureCreated();
        var service = scope.ServiceProvider.GetRequiredService<NoteService>();

        var first = await service.CreateAsync(new CreateNote { Text = "first" });
        await service.CreateAsync(new CreateNote { Text = "second" });

        Assert.Equal("first", await service.GetAsync(first));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => service.GetAsync(Guid.NewGuid()));
    }
}
