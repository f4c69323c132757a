using DeviceManagerServer.Models.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations
{
    [DbContext(typeof(AdmDbContext))]
    [Migration("20251117100402_Initial")]
    public partial class Initial : Migration
    {
    }
}
