/*
 * Reverts the initial schema for the SQLite store by dropping every table it created, in a fixed
 * sequence. Only Down is defined here, so the matching Up lives in the other half of this partial
 * class. The order matters: tables whose names pair two entities are removed before the tables
 * they pair.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run one after another, so a change in table names made in Up must be mirrored
            // here or rollback fails on a missing table.
            migrationBuilder.DropTable(
                name: "ACCESS_CONTROLS");

            migrationBuilder.DropTable(
                name: "APP_SETTINGS");

            migrationBuilder.DropTable(
                name: "AUTHORIZATION_RULE");

            migrationBuilder.DropTable(
                name: "DEVICE_ALARM");

            migrationBuilder.DropTable(
                name: "DEVICE_CERTIFICATE_SETTINGS");

            migrationBuilder.DropTable(
                name: "DEVICE_DEVICE_TAG_RELATION");

            migrationBuilder.DropTable(
                name: "DEVICE_MODEL_REPLACEMENTS");

            migrationBuilder.DropTable(
                name: "DEVICE_NETWORK_SETTING");

            migrationBuilder.DropTable(
                name: "DEVICE_WARRANTY");

            migrationBuilder.DropTable(
                name: "FIRMWARE_INFO");

            migrationBuilder.DropTable(
                name: "INTERNAL_USERS");

            migrationBuilder.DropTable(
                name: "JOB_LAST_RUN");

            migrationBuilder.DropTable(
                name: "KEY_VALUE");

            migrationBuilder.DropTable(
                name: "LOG_APP_SETTINGS");

            migrationBuilder.DropTable(
                name: "LOG_KEY_VALUE");

            migrationBuilder.DropTable(
                name: "PRINCIPAL_IDENTITY");

            migrationBuilder.DropTable(
                name: "RESTORE_POINT_DATA");

            // This join table, named by EF Core convention for a many-to-many link, is dropped
            // ahead of RESTORE_POINT_DEVICE and RESTORE_POINT_GROUP, which it pairs.
            migrationBuilder.DropTable(
                name: "RestorePointDeviceRestorePointGroup");

            migrationBuilder.DropTable(
                name: "TRIGGER_CAPABILITIES");

            migrationBuilder.DropTable(
                name: "VAPIX_PROPERTIES");

            // From here on come the tables that earlier ones point at, so moving them above their
            // dependents could break rollback under enforced foreign keys.
            migrationBuilder.DropTable(
                name: "ALARM");

            migrationBuilder.DropTable(
                name: "DEVICE_TAG");

            migrationBuilder.DropTable(
                name: "DEVICE_MODEL");

            migrationBuilder.DropTable(
                name: "LOG_OBJECT");

            migrationBuilder.DropTable(
                name: "RESTORE_POINT_DEVICE");

            migrationBuilder.DropTable(
                name: "RESTORE_POINT_GROUP");

            // DEVICES is dropped last because most of the device-related tables above are named
            // after it.
            migrationBuilder.DropTable(
                name: "DEVICES");
        }
    }
}
