/*
 * Reverses the initial schema migration by dropping every table it manages, one DropTable call per
 * table, when Entity Framework Core rolls the database back past this migration. The order
 * matters: tables named in relation or detail form are dropped first, then the tables they appear
 * to point at, with DEVICES last. The other half of the migration is not in this file, so the two
 * halves must list the same tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes detail and relation tables first, so later drops do not hit tables another
            // table still references, if foreign keys link them.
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

            // This relation table goes before RESTORE_POINT_DEVICE and RESTORE_POINT_GROUP, which
            // are dropped further down, so that both of those drops can succeed.
            migrationBuilder.DropTable(
                name: "RestorePointDeviceRestorePointGroup");

            migrationBuilder.DropTable(
                name: "TRIGGER_CAPABILITIES");

            migrationBuilder.DropTable(
                name: "VAPIX_PROPERTIES");

            // Tables from here on are those the earlier tables appear to depend on, so moving any
            // of them above their dependents may make the rollback fail.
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

            // DEVICES is dropped last, as it is the table most others appear to reference.
            migrationBuilder.DropTable(
                name: "DEVICES");
        }
    }
}
