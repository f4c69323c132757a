/*
 * Moves the SQLite schema forward in three parts. First it adds two nullable prefix-length columns
 * to DEVICE_NETWORK_SETTING. Then it creates the AspNet user, role, claim, login and token tables,
 * a certificate authority table keyed by thumbprint, per-device strict security rows, firmware
 * with its hardware ids, and TLS and DOT1X settings tables with their thumbprint link tables. Up
 * creates each table before the tables whose foreign keys point to it, seeds one row into each
 * settings table, and adds the lookup indexes last. Down drops the tables in the opposite
 * dependency order and then removes the two added columns, losing whatever values they held.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DeviceManagerServer.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Add_Individual_Settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows that already exist stay valid without a value; the
            // same holds for STATIC_PREFIX_LENGTH below.
            migrationBuilder.AddColumn<int>(
                name: "CURRENT_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "STATIC_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING",
                type: "INTEGER",
                nullable: true);

            // Role keys are TEXT without autoincrement, so the database does not generate them and
            // each Id must be supplied on insert. The required Discriminator column lets one table
            // hold more than one entity type.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 21, nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // SQLite has no boolean or date type, so the flags here are stored as INTEGER and
            // LockoutEnd as TEXT, as the type arguments state.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 21, nullable: false),
                    UserName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "INTEGER", nullable: false),
                    PasswordHash = table.Column<string>(type: "TEXT", nullable: true),
                    SecurityStamp = table.Column<string>(type: "TEXT", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "INTEGER", nullable: false),
                    TwoFactorEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    LockoutEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // The thumbprint string itself is the key, so each thumbprint can be stored only once;
            // the settings and link tables below refer to it by that value.
            migrationBuilder.CreateTable(
                name: "CERTIFICATE_AUTHORITY",
                columns: table => new
                {
                    THUMBPRINT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CERTIFICATE_AUTHORITY", x => x.THUMBPRINT);
                });

            migrationBuilder.CreateTable(
                name: "DEVICE_STRICT_SECURITY_MODE",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    IS_ENABLED = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // DEVICE_ID is both the primary key and a foreign key, so each device has at
                    // most one row here; IS_ENABLED is nullable, so a row can exist with no
                    // setting.
                    table.PrimaryKey("PK_DEVICE_STRICT_SECURITY_MODE", x => x.DEVICE_ID);
                    // Deleting a device also deletes its row here.
                    table.ForeignKey(
                        name: "FK_DEVICE_STRICT_SECURITY_MODE_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // FIRMWARE_ID carries no autoincrement annotation, unlike the settings and claim IDs
            // below, and VERSION, TRACK and HASH are all required.
            migrationBuilder.CreateTable(
                name: "FIRMWARE",
                columns: table => new
                {
                    FIRMWARE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    VERSION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    TRACK = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    HASH = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FIRMWARE", x => x.FIRMWARE_ID);
                });

            // This table comes after AspNetRoles because its RoleId foreign key points there. The
            // Autoincrement annotation makes SQLite hand out ever-rising Ids that are not reused
            // after deletes.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RoleId = table.Column<string>(type: "TEXT", nullable: false),
                    ClaimType = table.Column<string>(type: "TEXT", nullable: true),
                    ClaimValue = table.Column<string>(type: "TEXT", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 34, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    // Deleting a role deletes its claims.
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as the role claims table, but each row belongs to a user and there is no
            // Discriminator column.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<string>(type: "TEXT", nullable: false),
                    ClaimType = table.Column<string>(type: "TEXT", nullable: true),
                    ClaimValue = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    // Deleting a user deletes its claims, and the cascades below also remove its
                    // logins, role links and tokens.
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "TEXT", nullable: false),
                    ProviderKey = table.Column<string>(type: "TEXT", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The pair LoginProvider and ProviderKey is the key, so one external login
                    // maps to exactly one user. UserId is not the leading key column, so it gets
                    // its own index below.
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "TEXT", nullable: false),
                    RoleId = table.Column<string>(type: "TEXT", nullable: false),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 34, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key UserId then RoleId means a user holds a given role only
                    // once. Because the key index leads with UserId, IX_AspNetUserRoles_RoleId is
                    // what serves lookups by role.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // With cascades on both foreign keys, removing either the role or the user
                    // removes the link row.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "TEXT", nullable: false),
                    LoginProvider = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key UserId, LoginProvider and Name allows one value per provider and
                    // token name for each user. UserId leads the key, so no separate index on it
                    // is created below.
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table comes after CERTIFICATE_AUTHORITY, which DEFAULT_SIGNING_THUMBPRINT_ID
            // refers to. That column is nullable, so a settings row may have no default signer.
            migrationBuilder.CreateTable(
                name: "DOT1X_SETTING",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EAPOL_VERSION = table.Column<int>(type: "INTEGER", nullable: false),
                    EAP_IDENTITY_TYPE = table.Column<int>(type: "INTEGER", nullable: false),
                    CUSTOM_EAP_IDENTITY = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    COMMON_NAME_SYNTAX = table.Column<int>(type: "INTEGER", nullable: false),
                    VALID_DAYS = table.Column<int>(type: "INTEGER", nullable: false),
                    DEFAULT_SIGNING_THUMBPRINT_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DOT1X_SETTING", x => x.ID);
                    // With SetNull, deleting the authority keeps the settings row and only clears
                    // its default signer. The verification links below cascade instead and
                    // disappear with the authority.
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_CERTIFICATE_AUTHORITY_DEFAULT_SIGNING_THUMBPRINT_ID",
                        column: x => x.DEFAULT_SIGNING_THUMBPRINT_ID,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.SetNull);
                });

            // Follows the same pattern as DOT1X_SETTING: an autoincrement ID and a nullable
            // default signing thumbprint that is cleared, not cascaded, when its authority is
            // deleted.
            migrationBuilder.CreateTable(
                name: "TLS_SETTING",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IGNORE_CERTIFICATE_VALIDATION = table.Column<bool>(type: "INTEGER", nullable: false),
                    COMMON_NAME_SYNTAX = table.Column<int>(type: "INTEGER", nullable: false),
                    VALID_DAYS = table.Column<int>(type: "INTEGER", nullable: false),
                    DEFAULT_SIGNING_THUMBPRINT_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TLS_SETTING", x => x.ID);
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_CERTIFICATE_AUTHORITY_DEFAULT_SIGNING_THUMBPRINT_ID",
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
            // As with the TLS row above, only the NOT NULL columns get values. ID comes from
            // autoincrement, so in the freshly created table it becomes 1, and the default signing
            // thumbprint stays null.
            migrationBuilder.InsertData(
                table: "DOT1X_SETTING",
                columns: new[] { "EAPOL_VERSION", "EAP_IDENTITY_TYPE", "CUSTOM_EAP_IDENTITY", "COMMON_NAME_SYNTAX", "VALID_DAYS" },
                values: new object[] { 0, 0, "", 0, 0 });

            // Maps each firmware to the hardware ids it lists. The key FIRMWARE_ID plus HW_ID
            // forbids the same pair twice, and deleting a firmware deletes its rows here.
            migrationBuilder.CreateTable(
                name: "FIRMWARE_HWID",
                columns: table => new
                {
                    FIRMWARE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    HW_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // The key index leads with FIRMWARE_ID, so listing a firmware's hardware ids
                    // uses it directly; lookups by HW_ID alone rely on IX_FIRMWARE_HWID_HW_ID
                    // below.
                    table.PrimaryKey("PK_FIRMWARE_HWID", x => new { x.FIRMWARE_ID, x.HW_ID });
                    table.ForeignKey(
                        name: "FK_FIRMWARE_HWID_FIRMWARE_FIRMWARE_ID",
                        column: x => x.FIRMWARE_ID,
                        principalTable: "FIRMWARE",
                        principalColumn: "FIRMWARE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Link table between DOT1X_SETTING and CERTIFICATE_AUTHORITY, so it must be created
            // after both. Its composite key keeps each thumbprint at most once per settings row.
            migrationBuilder.CreateTable(
                name: "DOT1X_SETTING_VERIFICATION_THUMBPRINT",
                columns: table => new
                {
                    Dot1XSettingId = table.Column<int>(type: "INTEGER", nullable: false),
                    VerificationThumbprintThumbprint = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DOT1X_SETTING_VERIFICATION_THUMBPRINT", x => new { x.Dot1XSettingId, x.VerificationThumbprintThumbprint });
                    // Cascades on both sides mean that deleting either the authority or the
                    // settings row removes only the link row, never the row on the other side.
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_VERIFICATION_THUMBPRINT_CERTIFICATE_AUTHORITY_VerificationThumbprintThumbprint",
                        column: x => x.VerificationThumbprintThumbprint,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DOT1X_SETTING_VERIFICATION_THUMBPRINT_DOT1X_SETTING_Dot1XSettingId",
                        column: x => x.Dot1XSettingId,
                        principalTable: "DOT1X_SETTING",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // TLS counterpart of the table above, with the same composite key, the same cascades
            // and its own index on the thumbprint column.
            migrationBuilder.CreateTable(
                name: "TLS_SETTING_VERIFICATION_THUMBPRINT",
                columns: table => new
                {
                    TlsSettingId = table.Column<int>(type: "INTEGER", nullable: false),
                    VerificationThumbprintThumbprint = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TLS_SETTING_VERIFICATION_THUMBPRINT", x => new { x.TlsSettingId, x.VerificationThumbprintThumbprint });
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_VERIFICATION_THUMBPRINT_CERTIFICATE_AUTHORITY_VerificationThumbprintThumbprint",
                        column: x => x.VerificationThumbprintThumbprint,
                        principalTable: "CERTIFICATE_AUTHORITY",
                        principalColumn: "THUMBPRINT",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TLS_SETTING_VERIFICATION_THUMBPRINT_TLS_SETTING_TlsSettingId",
                        column: x => x.TlsSettingId,
                        principalTable: "TLS_SETTING",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes are created last, once every table exists. Each foreign key column that does
            // not lead its table's primary key gets one, so searches from the referenced side need
            // not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // The index is unique on NormalizedName, so two roles cannot share a normalized name.
            // Several NULL names are still allowed, because SQLite treats NULLs as distinct in
            // unique indexes.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserRoles_RoleId",
                table: "AspNetUserRoles",
                column: "RoleId");

            // Unlike UserNameIndex below, this index is not unique, so two users may share a
            // normalized email.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // Unique, so a normalized user name identifies at most one user, while NULL user names
            // may repeat.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true);

            // Unique on DEVICE_ID, the column that already forms the whole primary key.
            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_STRICT_SECURITY_MODE_DEVICE_ID",
                table: "DEVICE_STRICT_SECURITY_MODE",
                column: "DEVICE_ID",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DOT1X_SETTING_DEFAULT_SIGNING_THUMBPRINT_ID",
                table: "DOT1X_SETTING",
                column: "DEFAULT_SIGNING_THUMBPRINT_ID");

            migrationBuilder.CreateIndex(
                name: "IX_DOT1X_SETTING_VERIFICATION_THUMBPRINT_VerificationThumbprintThumbprint",
                table: "DOT1X_SETTING_VERIFICATION_THUMBPRINT",
                column: "VerificationThumbprintThumbprint");

            // HW_ID is the second key column, so this index serves lookups by hardware id across
            // all firmware.
            migrationBuilder.CreateIndex(
                name: "IX_FIRMWARE_HWID_HW_ID",
                table: "FIRMWARE_HWID",
                column: "HW_ID");

            migrationBuilder.CreateIndex(
                name: "IX_TLS_SETTING_DEFAULT_SIGNING_THUMBPRINT_ID",
                table: "TLS_SETTING",
                column: "DEFAULT_SIGNING_THUMBPRINT_ID");

            // The TLS link key leads with TlsSettingId, so this index covers finding the settings
            // that use a given thumbprint.
            migrationBuilder.CreateIndex(
                name: "IX_TLS_SETTING_VERIFICATION_THUMBPRINT_VerificationThumbprintThumbprint",
                table: "TLS_SETTING_VERIFICATION_THUMBPRINT",
                column: "VerificationThumbprintThumbprint");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables that only refer to others go first, then AspNetRoles, AspNetUsers and the
            // settings and firmware tables they referred to. CERTIFICATE_AUTHORITY goes last
            // because DOT1X_SETTING, TLS_SETTING and both link tables referred to it. Dropping a
            // table also drops its indexes and the seeded settings rows.
            migrationBuilder.DropTable(
                name: "AspNetRoleClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserLogins");

            migrationBuilder.DropTable(
                name: "AspNetUserRoles");

            migrationBuilder.DropTable(
                name: "AspNetUserTokens");

            migrationBuilder.DropTable(
                name: "DEVICE_STRICT_SECURITY_MODE");

            migrationBuilder.DropTable(
                name: "DOT1X_SETTING_VERIFICATION_THUMBPRINT");

            migrationBuilder.DropTable(
                name: "FIRMWARE_HWID");

            migrationBuilder.DropTable(
                name: "TLS_SETTING_VERIFICATION_THUMBPRINT");

            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "DOT1X_SETTING");

            migrationBuilder.DropTable(
                name: "FIRMWARE");

            migrationBuilder.DropTable(
                name: "TLS_SETTING");

            // Once the settings and link tables are gone, no table created by this migration
            // refers to it any longer.
            migrationBuilder.DropTable(
                name: "CERTIFICATE_AUTHORITY");

            // Removes the two columns that Up added; any prefix lengths stored in them are lost.
            migrationBuilder.DropColumn(
                name: "CURRENT_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING");

            migrationBuilder.DropColumn(
                name: "STATIC_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING");
        }
    }
}
