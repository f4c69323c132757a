/*
 * Entity Framework Core migration for PostgreSQL that adds two nullable prefix-length columns to
 * the device network settings table and creates user, role, claim, login and token tables, a
 * certificate authority table, a per-device strict security mode table, and a firmware table with
 * a hardware id link table. Up creates the tables that others point to before the tables holding
 * the foreign keys, then adds the indexes. Down drops the dependent tables first and the
 * referenced ones last, then removes the two columns. Each foreign key created here cascades on
 * delete, so removing a parent row removes its dependent rows.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class Add_Authority_Firmware_Identity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the network settings table stay valid and read as null
            // until a value is written.
            migrationBuilder.AddColumn<int>(
                name: "CURRENT_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING",
                type: "integer",
                nullable: true);

            // Nullable like the column above, so the table needs no default for the rows already
            // present.
            migrationBuilder.AddColumn<int>(
                name: "STATIC_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING",
                type: "integer",
                nullable: true);

            // Role table keyed by a text id. Discriminator is required and capped at 21
            // characters; EF Core uses such a column to tell mapped subtypes apart when they share
            // one table. Name and NormalizedName are capped at 256 characters.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true),
                    Discriminator = table.Column<string>(type: "character varying(21)", maxLength: 21, nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // User table keyed by a text id. The normalized user name and email get indexes below,
            // and only the user name index is unique. LockoutEnd is stored with time zone, and the
            // non-null flags and the failed access count need values on every insert.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "integer", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true),
                    Discriminator = table.Column<string>(type: "character varying(21)", maxLength: 21, nullable: false),
                    Email = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    LockoutEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    NormalizedEmail = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    SecurityStamp = table.Column<string>(type: "text", nullable: true),
                    TwoFactorEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    UserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // Composite key of TYPE and THUMBPRINT: the same thumbprint may appear once per type,
            // and the same pair can't be stored twice.
            migrationBuilder.CreateTable(
                name: "CERTIFICATE_AUTHORITY",
                columns: table => new
                {
                    TYPE = table.Column<int>(type: "integer", nullable: false),
                    THUMBPRINT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CERTIFICATE_AUTHORITY", x => new { x.TYPE, x.THUMBPRINT });
                });

            // At most one row per device: DEVICE_ID is both the primary key and the foreign key to
            // DEVICES, and deleting a device deletes its row. IS_ENABLED may be null, so a row can
            // exist without a value.
            migrationBuilder.CreateTable(
                name: "DEVICE_STRICT_SECURITY_MODE",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                    IS_ENABLED = table.Column<bool>(type: "boolean", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DEVICE_STRICT_SECURITY_MODE", x => x.DEVICE_ID);
                    table.ForeignKey(
                        name: "FK_DEVICE_STRICT_SECURITY_MODE_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // FIRMWARE_ID carries no value generation annotation, unlike the claim ids below, so
            // the database does not fill it in and each insert must supply it. Hash, track and
            // version are all required and capped at 255 characters.
            migrationBuilder.CreateTable(
                name: "FIRMWARE",
                columns: table => new
                {
                    FIRMWARE_ID = table.Column<int>(type: "integer", nullable: false),
                    HASH = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    TRACK = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    VERSION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FIRMWARE", x => x.FIRMWARE_ID);
                });

            // Id is an identity column generated by default, so an insert may omit it while an
            // explicit value is still accepted. Deleting a role deletes its claims, and
            // Discriminator here allows 34 characters.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RoleId = table.Column<string>(type: "text", nullable: false),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true),
                    Discriminator = table.Column<string>(type: "character varying(34)", maxLength: 34, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same identity id as the role claims; a user's claims are deleted with the user row.
            // Unlike the role claim table, it has no Discriminator column.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Keyed by provider and provider key, so one external login maps to exactly one user;
            // the user id gets its own index below for lookups by user.
            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    ProviderKey = table.Column<string>(type: "text", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join table between users and roles: the composite key stops a user holding the same
            // role twice, and deleting either the user or the role removes the link.
            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "text", nullable: false),
                    RoleId = table.Column<string>(type: "text", nullable: false),
                    Discriminator = table.Column<string>(type: "character varying(34)", maxLength: 34, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Three-part key: a user holds at most one token per provider and name, and the token
            // value itself may be null.
            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "text", nullable: false),
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links a firmware row to any number of hardware ids; the composite key allows one row
            // per pair and deletes the links together with the firmware.
            migrationBuilder.CreateTable(
                name: "FIRMWARE_HWID",
                columns: table => new
                {
                    FIRMWARE_ID = table.Column<int>(type: "integer", nullable: false),
                    HW_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FIRMWARE_HWID", x => new { x.FIRMWARE_ID, x.HW_ID });
                    table.ForeignKey(
                        name: "FK_FIRMWARE_HWID_FIRMWARE_FIRMWARE_ID",
                        column: x => x.FIRMWARE_ID,
                        principalTable: "FIRMWARE",
                        principalColumn: "FIRMWARE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Foreign key columns that do not lead a primary key get their own index, which serves
            // joins from the parent and cascade deletes: RoleId here, UserId for user claims and
            // logins, RoleId for user roles. UserTokens needs none because UserId leads its key.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // Unique: no two roles may share a normalized name, though PostgreSQL lets several
            // rows hold null there because it treats nulls as distinct.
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

            // Not unique, so several users may share a normalized email; only the user name index
            // below rejects duplicates.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // Rejects a second user with the same normalized user name; rows with a null name are
            // not counted as duplicates.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_STRICT_SECURITY_MODE_DEVICE_ID",
                table: "DEVICE_STRICT_SECURITY_MODE",
                column: "DEVICE_ID",
                unique: true);

            // Non-unique: one hardware id may appear for many firmware rows. The composite key,
            // led by FIRMWARE_ID, can't serve lookups by hardware id alone, which this index does.
            migrationBuilder.CreateIndex(
                name: "IX_FIRMWARE_HWID_HW_ID",
                table: "FIRMWARE_HWID",
                column: "HW_ID");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables holding foreign keys are dropped first: in PostgreSQL, dropping AspNetRoles,
            // AspNetUsers or FIRMWARE fails while a table still references it.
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
                name: "CERTIFICATE_AUTHORITY");

            // Its only reference is to DEVICES, which this migration did not create, so DEVICES
            // stays in place.
            migrationBuilder.DropTable(
                name: "DEVICE_STRICT_SECURITY_MODE");

            migrationBuilder.DropTable(
                name: "FIRMWARE_HWID");

            // The referenced tables go only after every table pointing at them is gone.
            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "AspNetUsers");

            migrationBuilder.DropTable(
                name: "FIRMWARE");

            // Dropping the columns discards any prefix lengths stored since Up ran; Down does not
            // copy them anywhere first.
            migrationBuilder.DropColumn(
                name: "CURRENT_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING");

            migrationBuilder.DropColumn(
                name: "STATIC_PREFIX_LENGTH",
                table: "DEVICE_NETWORK_SETTING");
        }
    }
}
