using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace UiPath.IdentityServer.Infrastructure.Migrations.IS4ConfigurationDb
{
    public partial class Initial_Create : Migration
    {
    }
}
