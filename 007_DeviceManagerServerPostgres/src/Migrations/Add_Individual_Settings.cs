/*
 * Reshapes the certificate authority table so its thumbprint alone is the primary key, then
 * creates separate TLS and 802.1X settings tables that point to it. Each settings table gets one
 * seeded row, a nullable default signing certificate, and a join table listing the certificates
 * used for verification. Up depends on its order: the new thumbprint key must exist before any
 * foreign key can reference it. Down undoes the steps in reverse and restores the composite key
 * with the type column.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class Add_Individual_Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old key includes TYPE, so it is removed first, before TYPE is dropped and a key
            // on the thumbprint alone replaces it.
            migrationBuilder.DropPrimaryKey(
                name: "PK_CERTIFICATE_AUTHORITY",
                table: "CERTIFICATE_AUTHORITY");

            migrationBuilder.DropColumn(
                name: "TYPE",
                table: "CERTIFICATE_AUTHORITY");

            // Each existing thumbprint must now be unique across all rows. Two rows that differed
            // only by TYPE would make this step fail.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CERTIFICATE_AUTHORITY",
                table: "CERTIFICATE_AUTHORITY",
                column: "THUMBPRINT");

            // Holds the 802.1X options. The enum-like settings are stored as plain integers.
            migrationBuilder.CreateTable(
                name: "DOT1X_SETTING",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    COMMON_NAME_SYNTAX = table.Column<int>(type: "integer", nullable: false),
                    EAP_IDENTITY_TYPE = table.Column<int>(type: "integer", nullable: false),
                    CUSTOM_EAP_IDENTITY = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    EAPOL_VERSION = table.Column<int>(type: "integer", nullable: false),
                    VALID_DAYS = table.Column<int>(type: "integer", nullable: false),
                    DEFAULT_SIGNING_THUMBPRINT_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // ID is an identity column generated by default, so rows can be inserted
                    // without supplying it.
                    table.PrimaryKey("PK_DOT1X_SETTING", x => x.ID);
                    // Deleting a certificate authority clears the default signing reference
                    // instead of deleting the settings row. The constraint name ends in a tilde
                    // because PostgreSQL limits identifiers to 63 characters, so longer names are
                    // cut short.
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_CERTIFICATE_AUTHORITY_DEFAULT_SIGNING_THUMBPR~",
                        column: x => x.DEFAULT_SIGNING_THUMBPRINT_ID,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.SetNull);
                });

            // Has the same shape as the 802.1X table, but keeps a certificate validation flag in
            // place of the EAP and EAPOL columns.
            migrationBuilder.CreateTable(
                name: "TLS_SETTING",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IGNORE_CERTIFICATE_VALIDATION = table.Column<bool>(type: "boolean", nullable: false),
                    COMMON_NAME_SYNTAX = table.Column<int>(type: "integer", nullable: false),
                    VALID_DAYS = table.Column<int>(type: "integer", nullable: false),
                    DEFAULT_SIGNING_THUMBPRINT_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // This key and the foreign key below work as they do in the 802.1X table.
                    table.PrimaryKey("PK_TLS_SETTING", x => x.ID);
                    // Setting null here keeps the single settings row when its default signing
                    // authority is removed.
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_CERTIFICATE_AUTHORITY_DEFAULT_SIGNING_THUMBPRIN~",
                        column: x => x.DEFAULT_SIGNING_THUMBPRINT_ID,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.SetNull);
                });

            // The one settings row of each kind that the settings repositories read and update.
            migrationBuilder.InsertData(
                table: "TLS_SETTING",
                columns: new[] { "IGNORE_CERTIFICATE_VALIDATION", "COMMON_NAME_SYNTAX", "VALID_DAYS" },
                values: new object[] { false, 0, 0 });
            // ID is left out so the identity supplies it, and the default signing thumbprint is
            // left out so it starts as null. CUSTOM_EAP_IDENTITY is given a value because that
            // column is not nullable.
            migrationBuilder.InsertData(
                table: "DOT1X_SETTING",
                columns: new[] { "EAPOL_VERSION", "EAP_IDENTITY_TYPE", "CUSTOM_EAP_IDENTITY", "COMMON_NAME_SYNTAX", "VALID_DAYS" },
                values: new object[] { 0, 0, "", 0, 0 });

            // Many-to-many link between 802.1X settings rows and the certificate authorities
            // trusted for verification.
            migrationBuilder.CreateTable(
                name: "DOT1X_SETTING_VERIFICATION_THUMBPRINT",
                columns: table => new
                {
                    Dot1XSettingId = table.Column<int>(type: "integer", nullable: false),
                    VerificationThumbprintThumbprint = table.Column<string>(type: "character varying(255)", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets a given thumbprint be linked only once to the same
                    // settings row.
                    table.PrimaryKey("PK_DOT1X_SETTING_VERIFICATION_THUMBPRINT", x => new { x.Dot1XSettingId, x.VerificationThumbprintThumbprint });
                    // Deleting a certificate authority removes its verification links.
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_VERIFICATION_THUMBPRINT_CERTIFICATE_AUTHORITY~",
                        column: x => x.VerificationThumbprintThumbprint,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a settings row removes all of its verification links.
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_VERIFICATION_THUMBPRINT_DOT1X_SETTING_Dot1XSe~",
                        column: x => x.Dot1XSettingId,
                        principalTable: "DOT1X_SETTING",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The TLS counterpart of the 802.1X verification link table, with the same keys and
            // cascades.
            migrationBuilder.CreateTable(
                name: "TLS_SETTING_VERIFICATION_THUMBPRINT",
                columns: table => new
                {
                    TlsSettingId = table.Column<int>(type: "integer", nullable: false),
                    VerificationThumbprintThumbprint = table.Column<string>(type: "character varying(255)", nullable: false)
                },
                constraints: table =>
                {
                    // Each TLS settings row and thumbprint pair can appear only once.
                    table.PrimaryKey("PK_TLS_SETTING_VERIFICATION_THUMBPRINT", x => new { x.TlsSettingId, x.VerificationThumbprintThumbprint });
                    // Removing a certificate authority drops it from the TLS verification list.
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_VERIFICATION_THUMBPRINT_CERTIFICATE_AUTHORITY_V~",
                        column: x => x.VerificationThumbprintThumbprint,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.Cascade);
                    // Removing the TLS settings row takes its links with it.
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_VERIFICATION_THUMBPRINT_TLS_SETTING_TlsSettingId",
                        column: x => x.TlsSettingId,
                        principalTable: "TLS_SETTING",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key column, so lookups from a certificate authority to the
            // settings that use it can avoid scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_DOT1X_SETTING_DEFAULT_SIGNING_THUMBPRINT_ID",
                table: "DOT1X_SETTING",
                column: "DEFAULT_SIGNING_THUMBPRINT_ID");

            // The composite key starts with the settings ID, so searching by thumbprint alone
            // needs this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_DOT1X_SETTING_VERIFICATION_THUMBPRINT_VerificationThumbprin~",
                table: "DOT1X_SETTING_VERIFICATION_THUMBPRINT",
                column: "VerificationThumbprintThumbprint");

            // Same purpose as the 802.1X default signing index.
            migrationBuilder.CreateIndex(
                name: "IX_TLS_SETTING_DEFAULT_SIGNING_THUMBPRINT_ID",
                table: "TLS_SETTING",
                column: "DEFAULT_SIGNING_THUMBPRINT_ID");

            // Covers thumbprint-only searches on the TLS join table, which its composite key does
            // not serve.
            migrationBuilder.CreateIndex(
                name: "IX_TLS_SETTING_VERIFICATION_THUMBPRINT_VerificationThumbprintT~",
                table: "TLS_SETTING_VERIFICATION_THUMBPRINT",
                column: "VerificationThumbprintThumbprint");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The join tables are dropped first because they reference both the settings tables
            // and the certificate authority table.
            migrationBuilder.DropTable(
                name: "DOT1X_SETTING_VERIFICATION_THUMBPRINT");

            // Dropped here for the same reason as the 802.1X join table.
            migrationBuilder.DropTable(
                name: "TLS_SETTING_VERIFICATION_THUMBPRINT");

            // The settings tables must be gone before the thumbprint primary key is dropped,
            // because their foreign keys depend on it.
            migrationBuilder.DropTable(
                name: "DOT1X_SETTING");

            // Dropping this table also removes its seeded row.
            migrationBuilder.DropTable(
                name: "TLS_SETTING");

            // No foreign key references this key anymore, so it can be replaced.
            migrationBuilder.DropPrimaryKey(
                name: "PK_CERTIFICATE_AUTHORITY",
                table: "CERTIFICATE_AUTHORITY");

            // The default of 0 fills TYPE for every existing row, since the column is not
            // nullable.
            migrationBuilder.AddColumn<int>(
                name: "TYPE",
                table: "CERTIFICATE_AUTHORITY",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Restores the composite key. With every TYPE at 0, each thumbprint still identifies
            // exactly one row.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CERTIFICATE_AUTHORITY",
                table: "CERTIFICATE_AUTHORITY",
                columns: new[] { "TYPE", "THUMBPRINT" });
        }
    }
}
