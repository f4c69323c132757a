#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using DeviceManagerServer.Models.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Sqlite.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AdmDbContext))]
    [Migration("20251112150949_Initial")]
    public partial class Initial : Migration
    {
    }
}
