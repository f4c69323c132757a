using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Sqlite.Migrations
{
    public partial class Initial : Migration
    {
    }
}
