using Microsoft.EntityFrameworkCore.Migrations;

namespace UiPath.IdentityServer.Infrastructure.Migrations
{
    public partial class Initial_Create : Migration
    {
    }
}
