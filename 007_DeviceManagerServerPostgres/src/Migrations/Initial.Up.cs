/*
 * Creates the initial PostgreSQL schema through EF Core's MigrationBuilder. Up first creates the
 * tables that depend on nothing, then the tables whose foreign keys point at them, and last the
 * secondary indexes. That order matters because each ForeignKey names a principal table that must
 * already exist when its CREATE TABLE runs, and the indexes need their tables in place. DEVICES is
 * the hub: several per-device tables reuse DEVICE_ID as both primary and foreign key, so each
 * device has at most one row in each of them. Every foreign key here cascades, so deleting a
 * principal row removes its dependents. The Npgsql provider quotes identifiers, so these
 * upper-case and mixed-case names must be double-quoted in hand-written SQL.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations;

/// <inheritdoc />
public partial class Initial : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Alarm records keyed by a Guid. The uuid key has no value-generation annotation, unlike
        // the integer keys below, so the database gives ALARM_ID no default and each insert must
        // carry one. The procedure, type, rule and trigger columns are plain integers with no
        // foreign key, so nothing checks them against another table.
        migrationBuilder.CreateTable(
            name: "ALARM",
            columns: table => new
            {
                ALARM_ID = table.Column<Guid>(type: "uuid", nullable: false),
                ACKNOWLEDGED = table.Column<bool>(type: "boolean", nullable: false),
                ALARM_PROCEDURE_ID = table.Column<int>(type: "integer", nullable: false),
                ALARM_TYPE = table.Column<int>(type: "integer", nullable: false),
                DESCRIPTION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                RULE_ID = table.Column<int>(type: "integer", nullable: false),
                RULE_NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                TIMESTAMP_COL = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                TITLE = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                TRIGGER_TYPE = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                // DEVICE_ALARM below uses this key as its own, so each alarm can have at most one
                // device-side row.
                table.PrimaryKey("PK_ALARM", x => x.ALARM_ID);
            });

        // Settings table with a surrogate key. IdentityByDefaultColumn makes PostgreSQL fill
        // SETTING_ID from an identity sequence when an insert omits it, but it still accepts an
        // explicit value. An explicit value does not advance the sequence.
        migrationBuilder.CreateTable(
            name: "APP_SETTINGS",
            columns: table => new
            {
                SETTING_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DB_KEY = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                DB_VALUE = table.Column<string>(type: "text", nullable: true)
            },
            constraints: table =>
            {
                // Lookups by name go through DB_KEY rather than this key. The unique index
                // IX_APP_SETTINGS_DB_KEY allows one row per DB_KEY of at most 128 characters.
                table.PrimaryKey("PK_APP_SETTINGS", x => x.SETTING_ID);
            });

        // Authorization entries. Of the strings, only NAME is required. IS_PROTECTED and IS_USER
        // are non-null booleans with no default, so every insert must supply both.
        migrationBuilder.CreateTable(
            name: "AUTHORIZATION_RULE",
            columns: table => new
            {
                Id = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DOMAIN = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                FULLNAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IS_PROTECTED = table.Column<bool>(type: "boolean", nullable: false),
                IS_USER = table.Column<bool>(type: "boolean", nullable: false),
                NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                SID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // The key column keeps the mixed-case name Id, so raw SQL must write it as "Id".
                // SID is not the key; it is made unique by a separate index.
                table.PrimaryKey("PK_AUTHORIZATION_RULE", x => x.Id);
            });

        // Catalog of device models. The three lifecycle dates and API_PROVIDED_ID are nullable, so
        // a model row can exist before any support data is known. IsSupportInfoSynced is a
        // non-null flag and keeps its mixed-case name.
        migrationBuilder.CreateTable(
            name: "DEVICE_MODEL",
            columns: table => new
            {
                ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                API_PROVIDED_ID = table.Column<int>(type: "integer", nullable: true),
                END_OF_LIFE = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                END_OF_SOFTWARE_SUPPORT = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                END_OF_SUPPORT = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                IsSupportInfoSynced = table.Column<bool>(type: "boolean", nullable: false),
                NAME = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false)
            },
            constraints: table =>
            {
                // ID is the target of both foreign keys in DEVICE_MODEL_REPLACEMENTS. NAME is
                // capped at 150 characters and kept unique by IX_DEVICE_MODEL_NAME, so a
                // 151-character name fails, and so does a second row with an existing name.
                table.PrimaryKey("PK_DEVICE_MODEL", x => x.ID);
            });

        // Tags that devices link to through DEVICE_DEVICE_TAG_RELATION. Each tag is only an
        // identity ID and a required NAME of up to 255 characters.
        migrationBuilder.CreateTable(
            name: "DEVICE_TAG",
            columns: table => new
            {
                ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
            },
            constraints: table =>
            {
                // Deleting a tag cascades into the relation table. That removes the tag's links to
                // devices but leaves the DEVICES rows in place.
                table.PrimaryKey("PK_DEVICE_TAG", x => x.ID);
            });

        // Central device table, in which ADDRESS is the only required text column. MACADDRESS is
        // nullable but gets a unique index later in Up. PostgreSQL treats NULLs as distinct in a
        // unique index, so any number of devices may lack a MAC address, but two devices with the
        // same non-null address cannot both be stored.
        migrationBuilder.CreateTable(
            name: "DEVICES",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                ADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                API_MODE = table.Column<int>(type: "integer", nullable: true),
                DEVICE_PASSWORD = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                DEVICE_USERNAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                FIRMWARE_VERSION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HOSTNAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HTTP_PORT = table.Column<int>(type: "integer", nullable: true),
                HTTPS_PORT = table.Column<int>(type: "integer", nullable: true),
                INTERFACE_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                MACADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                MANUFACTURER = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                MODEL = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                PRODUCT_TYPE = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                SECURITY_MODE = table.Column<int>(type: "integer", nullable: true)
            },
            constraints: table =>
            {
                // DEVICE_ID is the principal key for ACCESS_CONTROLS, the one-row-per-device
                // tables, RESTORE_POINT_DEVICE and the tag relation. Deleting a device cascades
                // into all of them, and from RESTORE_POINT_DEVICE on into RESTORE_POINT_DATA and
                // the restore point group links.
                table.PrimaryKey("PK_DEVICES", x => x.DEVICE_ID);
            });

        // Firmware entries with an identity key, in which FIRMWARE_VERSION and HARDWARE_IDS are
        // required. FILESIZE is bigint, so sizes above int's 2,147,483,647 fit. FIRMWARE_ID is a
        // nullable integer with no foreign key.
        migrationBuilder.CreateTable(
            name: "FIRMWARE_INFO",
            columns: table => new
            {
                FIRMWARE_INFO_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DOWNLOAD_PATH = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                FILEPATH = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                FILESIZE = table.Column<long>(type: "bigint", nullable: true),
                FIRMWARE_ID = table.Column<int>(type: "integer", nullable: true),
                FIRMWARE_STATUS = table.Column<int>(type: "integer", nullable: false),
                FIRMWARE_VERSION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                HARDWARE_IDS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                HASH = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IS_LOCAL = table.Column<bool>(type: "boolean", nullable: false),
                TRACK = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // No table in this migration references FIRMWARE_INFO, so deleting its rows
                // cascades nowhere.
                table.PrimaryKey("PK_FIRMWARE_INFO", x => x.FIRMWARE_INFO_ID);
            });

        // DEVICE_ID here is a nullable integer without a foreign key. Nothing ties it to a DEVICES
        // row, and deleting a device leaves these rows in place.
        migrationBuilder.CreateTable(
            name: "INTERNAL_USERS",
            columns: table => new
            {
                ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DEVICE_ID = table.Column<int>(type: "integer", nullable: true),
                PASSWORD = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                USERNAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // When an insert omits ID, it comes from the identity sequence, as with the other
                // identity keys in this migration.
                table.PrimaryKey("PK_INTERNAL_USERS", x => x.ID);
            });

        // Holds one timestamp per key. The string KEY, up to 128 characters, is itself the primary
        // key, so recording a second run time for an existing key must update that row; a second
        // insert fails.
        migrationBuilder.CreateTable(
            name: "JOB_LAST_RUN",
            columns: table => new
            {
                KEY = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                TIMESTAMP = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
            },
            constraints: table =>
            {
                // There is no identity annotation, so the caller supplies the key on every insert.
                table.PrimaryKey("PK_JOB_LAST_RUN", x => x.KEY);
            });

        // Same string-keyed shape as JOB_LAST_RUN, but VALUE is unbounded, non-null text, so every
        // key must carry a value of any length.
        migrationBuilder.CreateTable(
            name: "KEY_VALUE",
            columns: table => new
            {
                KEY = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                VALUE = table.Column<string>(type: "text", nullable: false)
            },
            constraints: table =>
            {
                // A key longer than 128 characters is rejected by the varchar limit before any key
                // comparison.
                table.PrimaryKey("PK_KEY_VALUE", x => x.KEY);
            });

        // Mirrors APP_SETTINGS column for column, including the identity key and a unique index on
        // DB_KEY, but as a separate table with its own rows.
        migrationBuilder.CreateTable(
            name: "LOG_APP_SETTINGS",
            columns: table => new
            {
                SETTING_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DB_KEY = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                DB_VALUE = table.Column<string>(type: "text", nullable: true)
            },
            constraints: table =>
            {
                // Its SETTING_ID sequence is separate from the one in APP_SETTINGS, so the same
                // DB_KEY can carry different ids in the two tables.
                table.PrimaryKey("PK_LOG_APP_SETTINGS", x => x.SETTING_ID);
            });

        // Log headers, each with an identity LOG_ID and an optional type and time stamp. The
        // details of each entry live in LOG_KEY_VALUE rows that point back at LOG_ID.
        migrationBuilder.CreateTable(
            name: "LOG_OBJECT",
            columns: table => new
            {
                LOG_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                LOG_TYPE = table.Column<int>(type: "integer", nullable: true),
                TIME_STAMP = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                // TIME_STAMP is nullable, so rows without a time still fit. A descending index on
                // TIME_STAMP is created near the end of Up.
                table.PrimaryKey("PK_LOG_OBJECT", x => x.LOG_ID);
            });

        // Identities in which all four strings are required, unlike AUTHORIZATION_RULE where most
        // are optional. SID is unique through IX_PRINCIPAL_IDENTITY_SID.
        migrationBuilder.CreateTable(
            name: "PRINCIPAL_IDENTITY",
            columns: table => new
            {
                PRINCIPAL_IDENTITY_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DOMAIN_COL = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                LONG_NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                SID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                USERNAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
            },
            constraints: table =>
            {
                // The domain column here is DOMAIN_COL, while AUTHORIZATION_RULE uses DOMAIN.
                // Queries over both tables must use each name exactly as written.
                table.PrimaryKey("PK_PRINCIPAL_IDENTITY", x => x.PRINCIPAL_IDENTITY_ID);
            });

        // Groups of restore points, with every column required. GLOBAL_ID is capped at 36
        // characters, and no index in this migration makes it unique.
        migrationBuilder.CreateTable(
            name: "RESTORE_POINT_GROUP",
            columns: table => new
            {
                ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DESCRIPTION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                GLOBAL_ID = table.Column<string>(type: "character varying(36)", maxLength: 36, nullable: false),
                TIME_STAMP = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                TYPE = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                // Groups connect to restore point devices only through
                // RestorePointDeviceRestorePointGroup. Deleting a group removes those links but
                // not the devices.
                table.PrimaryKey("PK_RESTORE_POINT_GROUP", x => x.ID);
            });

        // Device-side details for an alarm. The table shares ALARM_ID with ALARM, so the two form
        // a one-to-one pair, and it is created after ALARM because its foreign key needs that
        // table.
        migrationBuilder.CreateTable(
            name: "DEVICE_ALARM",
            columns: table => new
            {
                ALARM_ID = table.Column<Guid>(type: "uuid", nullable: false),
                ADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                MACADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // ALARM_ID is both key and foreign key here. An insert fails unless a matching
                // ALARM row exists, and an alarm can have at most one DEVICE_ALARM row.
                table.PrimaryKey("PK_DEVICE_ALARM", x => x.ALARM_ID);
                // With cascade, deleting an ALARM row also deletes its DEVICE_ALARM row in the
                // same statement.
                table.ForeignKey(
                    name: "FK_DEVICE_ALARM_ALARM_ALARM_ID",
                    column: x => x.ALARM_ID,
                    principalTable: "ALARM",
                    principalColumn: "ALARM_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Unlike the per-device tables that follow, this one has its own identity key and a
        // separate required DEVICE_ID, so one device can own many access-control rows.
        migrationBuilder.CreateTable(
            name: "ACCESS_CONTROLS",
            columns: table => new
            {
                ACCESS_CONTROL_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                // For example, a device with three access controls has three rows here, each with
                // its own ACCESS_CONTROL_ID and all with the same DEVICE_ID.
                table.PrimaryKey("PK_ACCESS_CONTROLS", x => x.ACCESS_CONTROL_ID);
                // Deleting the device removes all of its access-control rows.
                // IX_ACCESS_CONTROLS_DEVICE_ID, created later, indexes the lookup by device.
                table.ForeignKey(
                    name: "FK_ACCESS_CONTROLS_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Certificate state per device. The supported and enabled flags are nullable booleans, so
        // each can be true, false or unknown. MAX_EAPOL_VERSION_SUPPORTED is non-null with a
        // database default of 2, so an insert that omits it stores 2 rather than failing.
        migrationBuilder.CreateTable(
            name: "DEVICE_CERTIFICATE_SETTINGS",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                DOT1X_CLIENT_CERTIFICATE_IDENTITY = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HTTPS_SERVER_CERTIFICATE_IDENTITY = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IS_DOT1X_ENABLED = table.Column<bool>(type: "boolean", nullable: true),
                IS_DOT1X_SUPPORTED = table.Column<bool>(type: "boolean", nullable: true),
                IS_HTTPS_ENABLED = table.Column<bool>(type: "boolean", nullable: true),
                IS_HTTPS_SUPPORTED = table.Column<bool>(type: "boolean", nullable: true),
                MAX_EAPOL_VERSION_SUPPORTED = table.Column<int>(type: "integer", nullable: false, defaultValue: 2),
                SOONEST_NOT_AFTER = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                // Using DEVICE_ID as the primary key allows at most one settings row per device. A
                // second insert for device 7, for example, fails with a key violation.
                table.PrimaryKey("PK_DEVICE_CERTIFICATE_SETTINGS", x => x.DEVICE_ID);
                // The cascade ties this row's lifetime to its device: the row is removed when the
                // device is.
                table.ForeignKey(
                    name: "FK_DEVICE_CERTIFICATE_SETTINGS_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Network values held as strings of up to 255 characters, with current and static forms of
        // address, mask and router. IS_USING_DHCP is nullable, so a device whose mode is still
        // unknown can have a row.
        migrationBuilder.CreateTable(
            name: "DEVICE_NETWORK_SETTING",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                CURRENT_DEFAULT_ROUTER = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                CURRENT_IPADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                CURRENT_SUBNET_MASK = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IS_USING_DHCP = table.Column<bool>(type: "boolean", nullable: true),
                STATIC_DEFAULT_ROUTER = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                STATIC_IPADDRESS = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                STATIC_SUBNET_MASK = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // The shared key again limits each device to at most one network-setting row.
                table.PrimaryKey("PK_DEVICE_NETWORK_SETTING", x => x.DEVICE_ID);
                // Deleting the device deletes its network settings along with it.
                table.ForeignKey(
                    name: "FK_DEVICE_NETWORK_SETTING_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Warranty data per device. Every column except the key is nullable, so a row can be
        // inserted with only DEVICE_ID and filled in later.
        migrationBuilder.CreateTable(
            name: "DEVICE_WARRANTY",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                EXPIRE_DATE = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                EXPIRE_DATE_EXTENDED = table.Column<bool>(type: "boolean", nullable: true),
                LAST_SYNC = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                NO_WARRANTY_INFO = table.Column<bool>(type: "boolean", nullable: true),
                PENDING_READY_TIME = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                RMA_REPLACEMENT = table.Column<bool>(type: "boolean", nullable: true),
                START_DATE = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                WARRANTY_YEARS = table.Column<int>(type: "integer", nullable: true)
            },
            constraints: table =>
            {
                // A second warranty row for the same device fails at this key.
                table.PrimaryKey("PK_DEVICE_WARRANTY", x => x.DEVICE_ID);
                // The warranty row is removed together with its device.
                table.ForeignKey(
                    name: "FK_DEVICE_WARRANTY_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // A device as captured in restore points. It has its own identity ID plus the required
        // DEVICE_ID, and it stores the model and firmware version as required strings.
        migrationBuilder.CreateTable(
            name: "RESTORE_POINT_DEVICE",
            columns: table => new
            {
                ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                DEVICE_MODEL = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                FIRMWARE_VERSION = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
            },
            constraints: table =>
            {
                // RESTORE_POINT_DATA and the group join table reference this ID. Because a device
                // can have many such rows, IX_RESTORE_POINT_DEVICE_DEVICE_ID is created
                // non-unique.
                table.PrimaryKey("PK_RESTORE_POINT_DEVICE", x => x.ID);
                // Deleting device 5, for example, removes each RESTORE_POINT_DEVICE row with
                // DEVICE_ID 5. Their RESTORE_POINT_DATA rows and group links then cascade away,
                // while the RESTORE_POINT_GROUP rows themselves remain.
                table.ForeignKey(
                    name: "FK_RESTORE_POINT_DEVICE_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Three capability flags per device. They are non-null booleans with no default, so every
        // insert must give all three.
        migrationBuilder.CreateTable(
            name: "TRIGGER_CAPABILITIES",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                HAS_CROSSLINE = table.Column<bool>(type: "boolean", nullable: false),
                HAS_DEVICE_EVENT_SUPPORT = table.Column<bool>(type: "boolean", nullable: false),
                HAS_TAMPERING = table.Column<bool>(type: "boolean", nullable: false)
            },
            constraints: table =>
            {
                // DEVICE_ID as the key allows one capabilities row per device.
                table.PrimaryKey("PK_TRIGGER_CAPABILITIES", x => x.DEVICE_ID);
                // The capabilities row goes away when its device is deleted.
                table.ForeignKey(
                    name: "FK_TRIGGER_CAPABILITIES_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Properties per device, mostly held as nullable strings of up to 255 characters. Among
        // the HAS_ columns, only HAS_METADATA_APPLICATION is a boolean; the rest store text.
        migrationBuilder.CreateTable(
            name: "VAPIX_PROPERTIES",
            columns: table => new
            {
                DEVICE_ID = table.Column<int>(type: "integer", nullable: false),
                ARCHITECTURE = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                EMBEDDED_DEVELOPMENT_VERSION_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HARDWARE_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HAS_FAILOVER_RECORDING_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HAS_METADATA_APPLICATION = table.Column<bool>(type: "boolean", nullable: true),
                HAS_METADATA_STREAMING_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HAS_ONVIF_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                HTTP_API_VERSION_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IMAGE_MOTION_DETECTION_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                IMAGE_SOURCE_MOTION_DETECTION_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                MOTION_TEXT = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                RECORDING_DEFAULT_DISK_ID = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                UPNP_FRIENDLY_NAME = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // As with the other per-device tables, the key is the device id itself.
                table.PrimaryKey("PK_VAPIX_PROPERTIES", x => x.DEVICE_ID);
                // Deleting the device removes its properties row through this cascade.
                table.ForeignKey(
                    name: "FK_VAPIX_PROPERTIES_DEVICES_DEVICE_ID",
                    column: x => x.DEVICE_ID,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Detail rows for a LOG_OBJECT. Each row has an identity KEY_VALUE_ID, the required LOG_ID
        // of its parent, an optional integer Key and a string Value. Key and Value keep their
        // mixed-case names and must be quoted in raw SQL.
        migrationBuilder.CreateTable(
            name: "LOG_KEY_VALUE",
            columns: table => new
            {
                KEY_VALUE_ID = table.Column<int>(type: "integer", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                LOG_ID = table.Column<int>(type: "integer", nullable: false),
                Key = table.Column<int>(type: "integer", nullable: true),
                Value = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true)
            },
            constraints: table =>
            {
                // Many rows may share one LOG_ID, one per detail, and IX_LOG_KEY_VALUE_LOG_ID
                // indexes that lookup.
                table.PrimaryKey("PK_LOG_KEY_VALUE", x => x.KEY_VALUE_ID);
                // Deleting a LOG_OBJECT row deletes all of its key-value rows, so a log entry and
                // its details are removed as a unit.
                table.ForeignKey(
                    name: "FK_LOG_KEY_VALUE_LOG_OBJECT_LOG_ID",
                    column: x => x.LOG_ID,
                    principalTable: "LOG_OBJECT",
                    principalColumn: "LOG_ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Links one DEVICE_MODEL to another. REPLACED and REPLACEMENT both reference
        // DEVICE_MODEL.ID, which makes a many-to-many relation of the table with itself.
        migrationBuilder.CreateTable(
            name: "DEVICE_MODEL_REPLACEMENTS",
            columns: table => new
            {
                REPLACED = table.Column<int>(type: "integer", nullable: false),
                REPLACEMENT = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                // The composite key allows each ordered pair once. For example, (3, 8) and (8, 3)
                // are separate rows, but a second (3, 8) fails. REPLACED leads the key, so lookups
                // by REPLACEMENT alone rely on the index created later.
                table.PrimaryKey("PK_DEVICE_MODEL_REPLACEMENTS", x => new { x.REPLACED, x.REPLACEMENT });
                // Deleting model 3 removes every pair in which 3 is the replaced model.
                table.ForeignKey(
                    name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACED",
                    column: x => x.REPLACED,
                    principalTable: "DEVICE_MODEL",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
                // This second cascade removes the pairs in which the deleted model is the
                // replacement. Between the two, no pair survives that names a deleted model.
                table.ForeignKey(
                    name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACEMENT",
                    column: x => x.REPLACEMENT,
                    principalTable: "DEVICE_MODEL",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Join table between DEVICES and DEVICE_TAG. Its columns use the type name INTEGER, which
        // PostgreSQL reads the same as integer.
        migrationBuilder.CreateTable(
            name: "DEVICE_DEVICE_TAG_RELATION",
            columns: table => new
            {
                DeviceTagsId = table.Column<int>(type: "INTEGER", nullable: false),
                DevicesDeviceId = table.Column<int>(type: "INTEGER", nullable: false)
            },
            constraints: table =>
            {
                // Each device-tag pair can be stored only once. DeviceTagsId leads the key, so
                // lookups by device use IX_DEVICE_DEVICE_TAG_RELATION_DevicesDeviceId.
                table.PrimaryKey("PK_DEVICE_DEVICE_TAG_RELATION", x => new { x.DeviceTagsId, x.DevicesDeviceId });
                // Deleting a device drops its tag links but keeps the tags.
                table.ForeignKey(
                    name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICES_DevicesDeviceId",
                    column: x => x.DevicesDeviceId,
                    principalTable: "DEVICES",
                    principalColumn: "DEVICE_ID",
                    onDelete: ReferentialAction.Cascade);
                // Deleting a tag drops its links to devices but keeps the devices.
                table.ForeignKey(
                    name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICE_TAG_DeviceTagsId",
                    column: x => x.DeviceTagsId,
                    principalTable: "DEVICE_TAG",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Stored payload for each restore point device and plugin type. DATA is required and
        // unbounded text.
        migrationBuilder.CreateTable(
            name: "RESTORE_POINT_DATA",
            columns: table => new
            {
                RESTORE_POINT_DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                PLUGIN_TYPE = table.Column<int>(type: "integer", nullable: false),
                DATA = table.Column<string>(type: "text", nullable: false)
            },
            constraints: table =>
            {
                // One row per plugin type per restore point device, so a device holds at most one
                // DATA per plugin; inserting a second row for the same pair fails.
                table.PrimaryKey("PK_RESTORE_POINT_DATA", x => new { x.RESTORE_POINT_DEVICE_ID, x.PLUGIN_TYPE });
                // The constraint name is shortened to 63 characters ending in ~, the PostgreSQL
                // identifier limit. Anything that later drops or alters this constraint must use
                // the shortened name exactly.
                table.ForeignKey(
                    name: "FK_RESTORE_POINT_DATA_RESTORE_POINT_DEVICE_RESTORE_POINT_DEVIC~",
                    column: x => x.RESTORE_POINT_DEVICE_ID,
                    principalTable: "RESTORE_POINT_DEVICE",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Many-to-many join between restore point devices and groups. It comes last among the
        // tables because both of its principals must already exist, and its mixed-case table and
        // column names need quoting in raw SQL.
        migrationBuilder.CreateTable(
            name: "RestorePointDeviceRestorePointGroup",
            columns: table => new
            {
                RestorePointDevicesId = table.Column<int>(type: "integer", nullable: false),
                RestorePointGroupsId = table.Column<int>(type: "integer", nullable: false)
            },
            constraints: table =>
            {
                // A device-group pair is stored once. A restore point device can belong to several
                // groups, and a group can hold several devices.
                table.PrimaryKey("PK_RestorePointDeviceRestorePointGroup", x => new { x.RestorePointDevicesId, x.RestorePointGroupsId });
                // Deleting a restore point device removes its memberships in every group.
                table.ForeignKey(
                    name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_DEVICE_Re~",
                    column: x => x.RestorePointDevicesId,
                    principalTable: "RESTORE_POINT_DEVICE",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
                // Deleting a group removes its memberships and leaves the restore point devices
                // intact.
                table.ForeignKey(
                    name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_GROUP_Res~",
                    column: x => x.RestorePointGroupsId,
                    principalTable: "RESTORE_POINT_GROUP",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        // Secondary indexes begin here, once every table exists. With unique: true, PostgreSQL
        // rejects any insert or update that would duplicate a value in the indexed column.
        migrationBuilder.CreateIndex(
            name: "IX_ACCESS_CONTROLS_ACCESS_CONTROL_ID",
            table: "ACCESS_CONTROLS",
            column: "ACCESS_CONTROL_ID",
            unique: true);

        // Non-unique, because one device can have many access-control rows.
        migrationBuilder.CreateIndex(
            name: "IX_ACCESS_CONTROLS_DEVICE_ID",
            table: "ACCESS_CONTROLS",
            column: "DEVICE_ID");

        migrationBuilder.CreateIndex(
            name: "IX_ALARM_ALARM_ID",
            table: "ALARM",
            column: "ALARM_ID");

        // Lets range filters on TIMESTAMP_COL, and ordering by it, use an index.
        migrationBuilder.CreateIndex(
            name: "IX_ALARM_TIMESTAMP_COL",
            table: "ALARM",
            column: "TIMESTAMP_COL");

        // Makes DB_KEY a lookup key with no duplicates: saving a second setting under an existing
        // key fails.
        migrationBuilder.CreateIndex(
            name: "IX_APP_SETTINGS_DB_KEY",
            table: "APP_SETTINGS",
            column: "DB_KEY",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_APP_SETTINGS_SETTING_ID",
            table: "APP_SETTINGS",
            column: "SETTING_ID",
            unique: true);

        // SID is nullable in AUTHORIZATION_RULE. NULLs count as distinct, so many rules without a
        // SID can coexist, while each non-null SID can appear only once.
        migrationBuilder.CreateIndex(
            name: "IX_AUTHORIZATION_RULE_SID",
            table: "AUTHORIZATION_RULE",
            column: "SID",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_ALARM_ALARM_ID",
            table: "DEVICE_ALARM",
            column: "ALARM_ID");

        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_CERTIFICATE_SETTINGS_DEVICE_ID",
            table: "DEVICE_CERTIFICATE_SETTINGS",
            column: "DEVICE_ID",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_DEVICE_TAG_RELATION_DevicesDeviceId",
            table: "DEVICE_DEVICE_TAG_RELATION",
            column: "DevicesDeviceId");

        // A second model with the same NAME is rejected here.
        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_MODEL_NAME",
            table: "DEVICE_MODEL",
            column: "NAME",
            unique: true);

        // Indexes the REPLACEMENT side of the pair table, so that finding which models a given
        // model replaces does not scan the table.
        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_MODEL_REPLACEMENTS_REPLACEMENT",
            table: "DEVICE_MODEL_REPLACEMENTS",
            column: "REPLACEMENT");

        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_NETWORK_SETTING_DEVICE_ID",
            table: "DEVICE_NETWORK_SETTING",
            column: "DEVICE_ID",
            unique: true);

        // Tag names must be unique, so adding an existing name fails rather than creating a second
        // tag.
        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_TAG_NAME",
            table: "DEVICE_TAG",
            column: "NAME",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_DEVICE_WARRANTY_DEVICE_ID",
            table: "DEVICE_WARRANTY",
            column: "DEVICE_ID",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_DEVICES_DEVICE_ID",
            table: "DEVICES",
            column: "DEVICE_ID",
            unique: true);

        // If two devices report the same MACADDRESS, the second insert or update fails. Devices
        // with a NULL MACADDRESS are not affected.
        migrationBuilder.CreateIndex(
            name: "IX_DEVICES_MACADDRESS",
            table: "DEVICES",
            column: "MACADDRESS",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_FIRMWARE_INFO_FIRMWARE_INFO_ID",
            table: "FIRMWARE_INFO",
            column: "FIRMWARE_INFO_ID",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_INTERNAL_USERS_ID",
            table: "INTERNAL_USERS",
            column: "ID",
            unique: true);

        // Within LOG_APP_SETTINGS, each DB_KEY appears once, matching the rule in APP_SETTINGS.
        migrationBuilder.CreateIndex(
            name: "IX_LOG_APP_SETTINGS_DB_KEY",
            table: "LOG_APP_SETTINGS",
            column: "DB_KEY",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_LOG_APP_SETTINGS_SETTING_ID",
            table: "LOG_APP_SETTINGS",
            column: "SETTING_ID",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_LOG_KEY_VALUE_KEY_VALUE_ID",
            table: "LOG_KEY_VALUE",
            column: "KEY_VALUE_ID",
            unique: true);

        // Non-unique, because one log entry owns many key-value rows.
        migrationBuilder.CreateIndex(
            name: "IX_LOG_KEY_VALUE_LOG_ID",
            table: "LOG_KEY_VALUE",
            column: "LOG_ID");

        migrationBuilder.CreateIndex(
            name: "IX_LOG_OBJECT_LOG_ID",
            table: "LOG_OBJECT",
            column: "LOG_ID",
            unique: true);

        // In EF Core, an empty descending array means every column of the index sorts descending.
        // TIME_STAMP is therefore indexed newest first, which suits ORDER BY TIME_STAMP DESC.
        migrationBuilder.CreateIndex(
            name: "IX_LOG_OBJECT_TIME_STAMP",
            table: "LOG_OBJECT",
            column: "TIME_STAMP",
            descending: new bool[0]);

        // SID is required in PRINCIPAL_IDENTITY, so every row has one and no two rows share it.
        migrationBuilder.CreateIndex(
            name: "IX_PRINCIPAL_IDENTITY_SID",
            table: "PRINCIPAL_IDENTITY",
            column: "SID",
            unique: true);

        // Non-unique, because one device may appear in many restore points.
        migrationBuilder.CreateIndex(
            name: "IX_RESTORE_POINT_DEVICE_DEVICE_ID",
            table: "RESTORE_POINT_DEVICE",
            column: "DEVICE_ID");

        // RestorePointDevicesId leads the join table's key, so this index covers lookups of the
        // devices in a given group.
        migrationBuilder.CreateIndex(
            name: "IX_RestorePointDeviceRestorePointGroup_RestorePointGroupsId",
            table: "RestorePointDeviceRestorePointGroup",
            column: "RestorePointGroupsId");

        migrationBuilder.CreateIndex(
            name: "IX_TRIGGER_CAPABILITIES_DEVICE_ID",
            table: "TRIGGER_CAPABILITIES",
            column: "DEVICE_ID",
            unique: true);

        // Creates a unique index on DEVICE_ID, the same column that already serves as this table's
        // primary key.
        migrationBuilder.CreateIndex(
            name: "IX_VAPIX_PROPERTIES_DEVICE_ID",
            table: "VAPIX_PROPERTIES",
            column: "DEVICE_ID",
            unique: true);
    }
}
