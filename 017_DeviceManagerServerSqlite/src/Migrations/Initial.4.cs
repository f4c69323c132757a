using DeviceManagerServer.Models.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace DeviceManagerServer.Sqlite.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DEVICE_MODEL_REPLACEMENTS",
                columns: table => new
                {
                    REPLACEMENT = table.Column<long>(type: "INTEGER", nullable: false),
                    REPLACED = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key (REPLACED, REPLACEMENT) records each replaced/replacement pair only
                    // once, while a model may still have several replacements. REPLACED leads the
                    // key, so lookups by replaced model use the key prefix.
                    table.PrimaryKey("PK_DEVICE_MODEL_REPLACEMENTS", x => new { x.REPLACED, x.REPLACEMENT });
                    table.ForeignKey(
                        name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACED",
                        column: x => x.REPLACED,
                        principalTable: "DEVICE_MODEL",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Both foreign keys cascade, so deleting a model removes every row where it
                    // appears on either side.
                    table.ForeignKey(
                        name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACEMENT",
                        column: x => x.REPLACEMENT,
                        principalTable: "DEVICE_MODEL",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deleting a device or a tag removes only the link rows, never the row on the other
            // side.
            migrationBuilder.CreateTable(
                name: "DEVICE_DEVICE_TAG_RELATION",
                columns: table => new
                {
                    DeviceTagsId = table.Column<long>(type: "INTEGER", nullable: false),
                    DevicesDeviceId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Each device is linked to a tag only once. Because the tag column leads the
                    // key, lookups by tag use the key prefix.
                    table.PrimaryKey("PK_DEVICE_DEVICE_TAG_RELATION", x => new { x.DeviceTagsId, x.DevicesDeviceId });
                    table.ForeignKey(
                        name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICES_DevicesDeviceId",
                        column: x => x.DevicesDeviceId,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICE_TAG_DeviceTagsId",
                        column: x => x.DeviceTagsId,
                        principalTable: "DEVICE_TAG",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not enforce the nvarchar(450) length, so PLUGIN_TYPE values are not
            // truncated or rejected at that limit.
            migrationBuilder.CreateTable(
                name: "RESTORE_POINT_DATA",
                columns: table => new
                {
                    RESTORE_POINT_DEVICE_ID = table.Column<long>(type: "INTEGER", nullable: false),
                    PLUGIN_TYPE = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    DATA = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // A restore point device holds at most one data row per plugin type. DATA may
                    // be null, so a row can exist without a payload.
                    table.PrimaryKey("PK_RESTORE_POINT_DATA", x => new { x.RESTORE_POINT_DEVICE_ID, x.PLUGIN_TYPE });
                    table.ForeignKey(
                        name: "FK_RESTORE_POINT_DATA_RESTORE_POINT_DEVICE_RESTORE_POINT_DEVICE_ID",
                        column: x => x.RESTORE_POINT_DEVICE_ID,
                        principalTable: "RESTORE_POINT_DEVICE",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deleting a restore point device or group removes only its link rows. The key
            // (device, group) lets each pairing occur only once.
            migrationBuilder.CreateTable(
                name: "RestorePointDeviceRestorePointGroup",
                columns: table => new
                {
                    RestorePointDevicesId = table.Column<long>(type: "INTEGER", nullable: false),
                    RestorePointGroupsId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RestorePointDeviceRestorePointGroup", x => new { x.RestorePointDevicesId, x.RestorePointGroupsId });
                    table.ForeignKey(
                        name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_DEVICE_RestorePointDevicesId",
                        column: x => x.RestorePointDevicesId,
                        principalTable: "RESTORE_POINT_DEVICE",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_GROUP_RestorePointGroupsId",
                        column: x => x.RestorePointGroupsId,
                        principalTable: "RESTORE_POINT_GROUP",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
