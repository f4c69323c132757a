using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations;

/// <inheritdoc />
public partial class Initial : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "DEVICE_MODEL_REPLACEMENTS",
            columns: table => new
            {
                REPLACED = table.Column<Guid>(type: "UUID", nullable: false),
                REPLACEMENT = table.Column<Guid>(type: "UUID", nullable: false)
            },
            constraints: table =>
            {
                // A pair can appear only once, but nothing here stops a row whose two columns are
                // the same model, nor both directions of one pair.
                table.PrimaryKey("PK_DEVICE_MODEL_REPLACEMENTS", x => new { x.REPLACED, x.REPLACEMENT });
                // Both keys cascade from DEVICE_MODEL, so deleting a model removes every row where
                // it is either the replaced or the replacing model.
                table.ForeignKey(
                    name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACED",
                    column: x => x.REPLACED,
                    principalTable: "DEVICE_MODEL",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACEMENT",
                    column: x => x.REPLACEMENT,
                    principalTable: "DEVICE_MODEL",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        migrationBuilder.CreateTable(
            name: "DEVICE_DEVICE_TAG_RELATION",
            columns: table => new
            {
                DeviceTagsId = table.Column<int>(type: "INTEGER", nullable: false),
                DevicesDeviceId = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // Key order is tag first, so the primary key index serves lookups by tag; lookups
                // by device alone cannot use its leading column.
                table.PrimaryKey("PK_DEVICE_DEVICE_TAG_RELATION", x => new { x.DeviceTagsId, x.DevicesDeviceId });
                // Deleting a device or a tag removes only its link rows, never the other side.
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

        migrationBuilder.CreateTable(
            name: "RESTORE_POINT_DATA",
            columns: table => new
            {
                RESTORE_POINT_DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                PLUGIN_TYPE = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                CONFIG_NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // One row per plugin type per restore point device, so a device holds at most one
                // CONFIG_NAME per plugin; inserting a second row for the same pair fails.
                // CONFIG_NAME may be null.
                table.PrimaryKey("PK_RESTORE_POINT_DATA", x => new { x.RESTORE_POINT_DEVICE_ID, x.PLUGIN_TYPE });
                // The name ends in "~" because PostgreSQL limits identifiers to 63 bytes, so the
                // generated name was truncated to fit.
                table.ForeignKey(
                    name: "FK_RESTORE_POINT_DATA_RESTORE_POINT_DEVICE_RESTORE_POINT_DEVIC~",
                    column: x => x.RESTORE_POINT_DEVICE_ID,
                    principalTable: "RESTORE_POINT_DEVICE",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Primary key is (device, group), so its index serves lookups by device; lookups by group
        // alone cannot use its leading column. Deleting either a restore point device or a group
        // removes its membership rows.
        migrationBuilder.CreateTable(
            name: "RestorePointDeviceRestorePointGroup",
            columns: table => new
            {
                RestorePointDevicesId = table.Column<int>(type: "integer", nullable: false),
                RestorePointGroupsId = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_RestorePointDeviceRestorePointGroup", x => new { x.RestorePointDevicesId, x.RestorePointGroupsId });
                table.ForeignKey(
                    name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_DEVICE_Re~",
                    column: x => x.RestorePointDevicesId,
                    principalTable: "RESTORE_POINT_DEVICE",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_GROUP_Res~",
                    column: x => x.RestorePointGroupsId,
                    principalTable: "RESTORE_POINT_GROUP",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });
    }
}
