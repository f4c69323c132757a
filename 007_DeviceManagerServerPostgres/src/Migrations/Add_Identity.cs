/*
 * Adds a required IdentityId text column to the Workers table when this migration is applied, with
 * the attribute tying it to AdmDbContext.
 */
using DeviceManagerServer.Models.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace DeviceManagerServer.Postgres.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AdmDbContext))]
    [Migration("20260316140440_Add_Identity")]
    public partial class Add_Identity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, rows already in Workers take the given default
            // value; the type and maxLength both cap the column at 450 characters.
            migrationBuilder.AddColumn<string>(
                name: "IdentityId",
                table: "Workers",
                type: "character varying(450)",
                maxLength: 450,
                nullable: false,
                defaultValue: "");
        }
    }
}
