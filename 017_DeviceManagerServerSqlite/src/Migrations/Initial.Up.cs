/*
 * Creates the whole SQLite schema for the device management server in one pass when EF Core
 * applies this migration. Standalone tables come first, then the tables whose foreign keys point
 * at them, and the secondary indexes come last. By that order, every principal table already
 * exists when a dependent table names it. DEVICES is the hub, and several per-device tables reuse
 * its DEVICE_ID as their own primary key, which allows at most one such row per device. Every
 * foreign key here cascades on delete, so removing a device, alarm, log entry, model, tag or
 * restore point also removes the rows that depend on it.
 */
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
            // ALARM has no autoincrement annotation, so the application must supply its Guid key.
            // The SQLite provider stores the Guid and TIMESTAMP_COL as TEXT and ACKNOWLEDGED as
            // INTEGER 0 or 1. The maxLength values here and in later tables only shape the EF Core
            // model. The column type stays TEXT, and SQLite neither truncates nor rejects a longer
            // string.
            migrationBuilder.CreateTable(
                name: "ALARM",
                columns: table => new
                {
                    ALARM_ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    TIMESTAMP_COL = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ALARM_TYPE = table.Column<int>(type: "INTEGER", nullable: false),
                    TRIGGER_TYPE = table.Column<int>(type: "INTEGER", nullable: false),
                    TITLE = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    DESCRIPTION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    RULE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    RULE_NAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ALARM_PROCEDURE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    ACKNOWLEDGED = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key makes ALARM_ID unique. DEVICE_ALARM later reuses the same
                    // value as its own key, which ties the two tables one to one.
                    table.PrimaryKey("PK_ALARM", x => x.ALARM_ID);
                });

            // The Autoincrement annotation, combined with the primary key below, makes SETTING_ID
            // an INTEGER PRIMARY KEY AUTOINCREMENT column. SQLite therefore never hands out an ID
            // again, even after the row holding the highest ID is deleted. DB_KEY is required,
            // while DB_VALUE may be NULL and has no length limit in the model.
            migrationBuilder.CreateTable(
                name: "APP_SETTINGS",
                columns: table => new
                {
                    SETTING_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DB_KEY = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    DB_VALUE = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The surrogate key only identifies rows. Uniqueness of the setting name comes
                    // from the DB_KEY index created near the end of Up.
                    table.PrimaryKey("PK_APP_SETTINGS", x => x.SETTING_ID);
                });

            // Only NAME is required here. SID may be NULL, but the unique index created later
            // allows each non-null SID in just one rule. IS_USER and IS_PROTECTED are required
            // flags stored as 0 or 1.
            migrationBuilder.CreateTable(
                name: "AUTHORIZATION_RULE",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    NAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    DOMAIN = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    FULLNAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    IS_USER = table.Column<bool>(type: "INTEGER", nullable: false),
                    IS_PROTECTED = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // This key column is the mixed-case Id, unlike the upper-case names used
                    // elsewhere. Raw SQL against this table must spell it exactly this way.
                    table.PrimaryKey("PK_AUTHORIZATION_RULE", x => x.Id);
                });

            // A model row needs only NAME and the IsSupportInfoSynced flag. API_PROVIDED_ID and
            // all three END_OF_* dates may stay NULL, so a row can exist with none of those dates
            // filled in.
            migrationBuilder.CreateTable(
                name: "DEVICE_MODEL",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    API_PROVIDED_ID = table.Column<int>(type: "INTEGER", nullable: true),
                    IsSupportInfoSynced = table.Column<bool>(type: "INTEGER", nullable: false),
                    END_OF_LIFE = table.Column<DateTime>(type: "TEXT", nullable: true),
                    END_OF_SUPPORT = table.Column<DateTime>(type: "TEXT", nullable: true),
                    END_OF_SOFTWARE_SUPPORT = table.Column<DateTime>(type: "TEXT", nullable: true),
                    NAME = table.Column<string>(type: "TEXT", maxLength: 150, nullable: false)
                },
                constraints: table =>
                {
                    // ID is the principal column for both foreign keys in
                    // DEVICE_MODEL_REPLACEMENTS. Deleting a model therefore deletes every
                    // replacement row that names it on either side.
                    table.PrimaryKey("PK_DEVICE_MODEL", x => x.ID);
                });

            // A tag holds only its name. Devices reach tags solely through
            // DEVICE_DEVICE_TAG_RELATION, and the unique NAME index created later rejects a second
            // tag with the same text.
            migrationBuilder.CreateTable(
                name: "DEVICE_TAG",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a tag cascades to its link rows but leaves the linked devices in
                    // place.
                    table.PrimaryKey("PK_DEVICE_TAG", x => x.ID);
                });

            // ADDRESS is the only required column besides the key, so a device can be stored from
            // an address alone. The MAC address, host name, both ports and the integer columns
            // API_MODE and SECURITY_MODE may all be NULL.
            migrationBuilder.CreateTable(
                name: "DEVICES",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MACADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    MODEL = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    MANUFACTURER = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    FIRMWARE_VERSION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    API_MODE = table.Column<int>(type: "INTEGER", nullable: true),
                    HOSTNAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HTTP_PORT = table.Column<int>(type: "INTEGER", nullable: true),
                    HTTPS_PORT = table.Column<int>(type: "INTEGER", nullable: true),
                    SECURITY_MODE = table.Column<int>(type: "INTEGER", nullable: true),
                    DEVICE_USERNAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    DEVICE_PASSWORD = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    INTERFACE_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    PRODUCT_TYPE = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // DEVICE_ID is the principal column for eight foreign keys: ACCESS_CONTROLS,
                    // DEVICE_CERTIFICATE_SETTINGS, DEVICE_NETWORK_SETTING, DEVICE_WARRANTY,
                    // RESTORE_POINT_DEVICE, TRIGGER_CAPABILITIES, VAPIX_PROPERTIES and the
                    // device-tag link table. All eight cascade, so deleting one device clears its
                    // rows in each of them while SQLite enforces foreign keys.
                    table.PrimaryKey("PK_DEVICES", x => x.DEVICE_ID);
                });

            // FIRMWARE_VERSION, HARDWARE_IDS, FIRMWARE_STATUS and IS_LOCAL are required, and the
            // other columns may be NULL. FILESIZE is a 64-bit long, so it can hold sizes past the
            // int range. No foreign key in this migration ties a firmware row to a device or a
            // model.
            migrationBuilder.CreateTable(
                name: "FIRMWARE_INFO",
                columns: table => new
                {
                    FIRMWARE_INFO_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FIRMWARE_ID = table.Column<int>(type: "INTEGER", nullable: true),
                    IS_LOCAL = table.Column<bool>(type: "INTEGER", nullable: false),
                    HASH = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    TRACK = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HARDWARE_IDS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    FIRMWARE_VERSION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    FIRMWARE_STATUS = table.Column<int>(type: "INTEGER", nullable: false),
                    DOWNLOAD_PATH = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    FILEPATH = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    FILESIZE = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // FIRMWARE_INFO_ID is the only key. Nothing at the database level stops two
                    // rows from sharing a FIRMWARE_ID or a FIRMWARE_VERSION.
                    table.PrimaryKey("PK_FIRMWARE_INFO", x => x.FIRMWARE_INFO_ID);
                });

            // DEVICE_ID here is a nullable integer with no foreign key. The database does not
            // check it against DEVICES, and deleting a device leaves these rows unchanged.
            migrationBuilder.CreateTable(
                name: "INTERNAL_USERS",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: true),
                    USERNAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    PASSWORD = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_INTERNAL_USERS", x => x.ID);
                });

            // JOB_LAST_RUN holds one timestamp per string KEY, because KEY is the primary key.
            // Recording another run for an existing key has to update that row, since inserting a
            // second row with the same key violates the key.
            migrationBuilder.CreateTable(
                name: "JOB_LAST_RUN",
                columns: table => new
                {
                    KEY = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    TIMESTAMP = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on a TEXT column compares values with SQLite's default
                    // BINARY collation. Keys that differ only in letter case are therefore stored
                    // as separate rows.
                    table.PrimaryKey("PK_JOB_LAST_RUN", x => x.KEY);
                });

            // KEY_VALUE has the same shape as JOB_LAST_RUN, but VALUE is a required string with no
            // length limit in the model. A key cannot be stored without a value.
            migrationBuilder.CreateTable(
                name: "KEY_VALUE",
                columns: table => new
                {
                    KEY = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    VALUE = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KEY_VALUE", x => x.KEY);
                });

            // This table mirrors APP_SETTINGS column for column and gets its own unique indexes.
            // The two stores enforce key uniqueness separately, so the same DB_KEY may appear once
            // in each.
            migrationBuilder.CreateTable(
                name: "LOG_APP_SETTINGS",
                columns: table => new
                {
                    SETTING_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DB_KEY = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    DB_VALUE = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LOG_APP_SETTINGS", x => x.SETTING_ID);
                });

            // A LOG_OBJECT row carries only a nullable time and a nullable integer type. Its
            // details live in LOG_KEY_VALUE rows that point back to LOG_ID.
            migrationBuilder.CreateTable(
                name: "LOG_OBJECT",
                columns: table => new
                {
                    LOG_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TIME_STAMP = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LOG_TYPE = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Deleting a LOG_OBJECT row cascades to all of its LOG_KEY_VALUE rows.
                    table.PrimaryKey("PK_LOG_OBJECT", x => x.LOG_ID);
                });

            // All four strings are required here, unlike AUTHORIZATION_RULE where SID may be NULL.
            // The unique SID index created later allows one identity per SID.
            migrationBuilder.CreateTable(
                name: "PRINCIPAL_IDENTITY",
                columns: table => new
                {
                    PRINCIPAL_IDENTITY_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    USERNAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    LONG_NAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    DOMAIN_COL = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    SID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PRINCIPAL_IDENTITY", x => x.PRINCIPAL_IDENTITY_ID);
                });

            // GLOBAL_ID, TIME_STAMP, TYPE and DESCRIPTION are all required. GLOBAL_ID has no
            // unique index, so the database does not stop two groups from sharing one. Groups link
            // to restore point devices only through RestorePointDeviceRestorePointGroup.
            migrationBuilder.CreateTable(
                name: "RESTORE_POINT_GROUP",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GLOBAL_ID = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    TIME_STAMP = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TYPE = table.Column<int>(type: "INTEGER", nullable: false),
                    DESCRIPTION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a group removes only its rows in the join table. The
                    // RESTORE_POINT_DEVICE rows themselves stay in place.
                    table.PrimaryKey("PK_RESTORE_POINT_GROUP", x => x.ID);
                });

            // DEVICE_ALARM adds an optional MAC address and address to an alarm. It is created
            // after ALARM because its key column is also a foreign key to that table.
            migrationBuilder.CreateTable(
                name: "DEVICE_ALARM",
                columns: table => new
                {
                    ALARM_ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    MACADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // Using ALARM_ID as both primary and foreign key limits each alarm to at most
                    // one DEVICE_ALARM row.
                    table.PrimaryKey("PK_DEVICE_ALARM", x => x.ALARM_ID);
                    // Cascade means deleting an ALARM row also deletes its DEVICE_ALARM row, so
                    // the application does not delete the child row first.
                    table.ForeignKey(
                        name: "FK_DEVICE_ALARM_ALARM_ALARM_ID",
                        column: x => x.ALARM_ID,
                        principalTable: "ALARM",
                        principalColumn: "ALARM_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // ACCESS_CONTROLS has its own autoincrement key, and DEVICE_ID is not unique. One
            // device can therefore own any number of access-control rows.
            migrationBuilder.CreateTable(
                name: "ACCESS_CONTROLS",
                columns: table => new
                {
                    ACCESS_CONTROL_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ACCESS_CONTROLS", x => x.ACCESS_CONTROL_ID);
                    // The foreign key makes each row's DEVICE_ID match an existing device.
                    // Deleting that device deletes all of its access-control rows.
                    table.ForeignKey(
                        name: "FK_ACCESS_CONTROLS_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The six flag and identity columns are nullable, so each can hold 1, 0 or NULL, and
            // the identity strings can be absent. MAX_EAPOL_VERSION_SUPPORTED is NOT NULL with a
            // database default of 2. An INSERT that omits this column stores 2.
            migrationBuilder.CreateTable(
                name: "DEVICE_CERTIFICATE_SETTINGS",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    IS_DOT1X_ENABLED = table.Column<bool>(type: "INTEGER", nullable: true),
                    IS_DOT1X_SUPPORTED = table.Column<bool>(type: "INTEGER", nullable: true),
                    IS_HTTPS_ENABLED = table.Column<bool>(type: "INTEGER", nullable: true),
                    IS_HTTPS_SUPPORTED = table.Column<bool>(type: "INTEGER", nullable: true),
                    DOT1X_CLIENT_CERTIFICATE_IDENTITY = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HTTPS_SERVER_CERTIFICATE_IDENTITY = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    MAX_EAPOL_VERSION_SUPPORTED = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 2),
                    SOONEST_NOT_AFTER = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key is DEVICE_ID itself, which allows at most one certificate-settings
                    // row per device.
                    table.PrimaryKey("PK_DEVICE_CERTIFICATE_SETTINGS", x => x.DEVICE_ID);
                    // The row is removed together with its device. Without a DEVICES row it cannot
                    // be inserted while foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_DEVICE_CERTIFICATE_SETTINGS_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The STATIC_* and CURRENT_* columns keep addresses, masks and routers as nullable
            // text, and IS_USING_DHCP is a nullable flag. Any of these can be stored without the
            // others.
            migrationBuilder.CreateTable(
                name: "DEVICE_NETWORK_SETTING",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    IS_USING_DHCP = table.Column<bool>(type: "INTEGER", nullable: true),
                    STATIC_IPADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    STATIC_SUBNET_MASK = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    STATIC_DEFAULT_ROUTER = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    CURRENT_IPADDRESS = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    CURRENT_SUBNET_MASK = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    CURRENT_DEFAULT_ROUTER = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // DEVICE_ID doubles as the key, so a device has at most one network-settings
                    // row.
                    table.PrimaryKey("PK_DEVICE_NETWORK_SETTING", x => x.DEVICE_ID);
                    table.ForeignKey(
                        name: "FK_DEVICE_NETWORK_SETTING_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Every warranty column is nullable, so a row can exist for a device before any date,
            // year count or flag is known. EXPIRE_DATE_EXTENDED, RMA_REPLACEMENT and
            // NO_WARRANTY_INFO can each be 1, 0 or NULL.
            migrationBuilder.CreateTable(
                name: "DEVICE_WARRANTY",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    START_DATE = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EXPIRE_DATE = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EXPIRE_DATE_EXTENDED = table.Column<bool>(type: "INTEGER", nullable: true),
                    LAST_SYNC = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PENDING_READY_TIME = table.Column<DateTime>(type: "TEXT", nullable: true),
                    WARRANTY_YEARS = table.Column<int>(type: "INTEGER", nullable: true),
                    RMA_REPLACEMENT = table.Column<bool>(type: "INTEGER", nullable: true),
                    NO_WARRANTY_INFO = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // One warranty row per device, keyed by the device's own ID.
                    table.PrimaryKey("PK_DEVICE_WARRANTY", x => x.DEVICE_ID);
                    table.ForeignKey(
                        name: "FK_DEVICE_WARRANTY_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // RESTORE_POINT_DEVICE has its own autoincrement ID and a non-unique DEVICE_ID, so one
            // device can own many restore point entries. DEVICE_MODEL and FIRMWARE_VERSION are
            // required text columns, not foreign keys to DEVICE_MODEL or FIRMWARE_INFO.
            migrationBuilder.CreateTable(
                name: "RESTORE_POINT_DEVICE",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DEVICE_MODEL = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    FIRMWARE_VERSION = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RESTORE_POINT_DEVICE", x => x.ID);
                    // The cascade spreads over two levels. Deleting device 7, for example, removes
                    // its RESTORE_POINT_DEVICE rows, which in turn removes their
                    // RESTORE_POINT_DATA rows and their join-table links. The RESTORE_POINT_GROUP
                    // rows are kept.
                    table.ForeignKey(
                        name: "FK_RESTORE_POINT_DEVICE_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // All three capability flags are required, so a row always states each flag as 0 or 1.
            migrationBuilder.CreateTable(
                name: "TRIGGER_CAPABILITIES",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    HAS_CROSSLINE = table.Column<bool>(type: "INTEGER", nullable: false),
                    HAS_DEVICE_EVENT_SUPPORT = table.Column<bool>(type: "INTEGER", nullable: false),
                    HAS_TAMPERING = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed by DEVICE_ID, which allows one capabilities row per device.
                    table.PrimaryKey("PK_TRIGGER_CAPABILITIES", x => x.DEVICE_ID);
                    table.ForeignKey(
                        name: "FK_TRIGGER_CAPABILITIES_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Most of these columns are nullable strings, including the several *_TEXT columns.
            // HAS_METADATA_APPLICATION is the only flag, and it is nullable.
            migrationBuilder.CreateTable(
                name: "VAPIX_PROPERTIES",
                columns: table => new
                {
                    DEVICE_ID = table.Column<int>(type: "INTEGER", nullable: false),
                    HARDWARE_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ARCHITECTURE = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HTTP_API_VERSION_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    EMBEDDED_DEVELOPMENT_VERSION_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HAS_METADATA_APPLICATION = table.Column<bool>(type: "INTEGER", nullable: true),
                    HAS_METADATA_STREAMING_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HAS_ONVIF_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    RECORDING_DEFAULT_DISK_ID = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    MOTION_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    UPNP_FRIENDLY_NAME = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    IMAGE_SOURCE_MOTION_DETECTION_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    IMAGE_MOTION_DETECTION_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    HAS_FAILOVER_RECORDING_TEXT = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // Keyed by DEVICE_ID, which allows one row of these properties per device.
                    table.PrimaryKey("PK_VAPIX_PROPERTIES", x => x.DEVICE_ID);
                    table.ForeignKey(
                        name: "FK_VAPIX_PROPERTIES_DEVICES_DEVICE_ID",
                        column: x => x.DEVICE_ID,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Key is a nullable integer and Value a nullable string, both spelled in mixed case.
            // LOG_ID is required, so every detail row must belong to an existing LOG_OBJECT.
            migrationBuilder.CreateTable(
                name: "LOG_KEY_VALUE",
                columns: table => new
                {
                    KEY_VALUE_ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<int>(type: "INTEGER", nullable: true),
                    Value = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    LOG_ID = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LOG_KEY_VALUE", x => x.KEY_VALUE_ID);
                    // LOG_ID is not unique, so a single log entry can carry many key-value rows.
                    // All of them are deleted with it.
                    table.ForeignKey(
                        name: "FK_LOG_KEY_VALUE_LOG_OBJECT_LOG_ID",
                        column: x => x.LOG_ID,
                        principalTable: "LOG_OBJECT",
                        principalColumn: "LOG_ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table pairs two DEVICE_MODEL rows. Both columns are required and both point at
            // DEVICE_MODEL.ID, and the table has no other data.
            migrationBuilder.CreateTable(
                name: "DEVICE_MODEL_REPLACEMENTS",
                columns: table => new
                {
                    REPLACEMENT = table.Column<long>(type: "INTEGER", nullable: false),
                    REPLACED = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key blocks a repeated pair. After the row REPLACED=3,
                    // REPLACEMENT=5, inserting (3,5) again fails, while (5,3) and (3,6) are
                    // accepted. Because REPLACED leads the key, the key also serves lookups by
                    // REPLACED.
                    table.PrimaryKey("PK_DEVICE_MODEL_REPLACEMENTS", x => new { x.REPLACED, x.REPLACEMENT });
                    // Cascades from the REPLACED side. Deleting model 3 removes the (3,5) row.
                    table.ForeignKey(
                        name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACED",
                        column: x => x.REPLACED,
                        principalTable: "DEVICE_MODEL",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Also cascades from the REPLACEMENT side. Deleting model 5 removes the same
                    // (3,5) row, so a pair never outlives either model.
                    table.ForeignKey(
                        name: "FK_DEVICE_MODEL_REPLACEMENTS_DEVICE_MODEL_REPLACEMENT",
                        column: x => x.REPLACEMENT,
                        principalTable: "DEVICE_MODEL",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // DEVICE_DEVICE_TAG_RELATION is the link table between devices and tags. Each row says
            // one device carries one tag, and it holds no other data.
            migrationBuilder.CreateTable(
                name: "DEVICE_DEVICE_TAG_RELATION",
                columns: table => new
                {
                    DeviceTagsId = table.Column<long>(type: "INTEGER", nullable: false),
                    DevicesDeviceId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key prevents tagging a device twice with the same tag. Because
                    // DeviceTagsId leads the key, it serves lookups from a tag to its devices. The
                    // index on DevicesDeviceId created later covers the other direction.
                    table.PrimaryKey("PK_DEVICE_DEVICE_TAG_RELATION", x => new { x.DeviceTagsId, x.DevicesDeviceId });
                    // Deleting a device removes its tag links, but the tags themselves remain.
                    table.ForeignKey(
                        name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICES_DevicesDeviceId",
                        column: x => x.DevicesDeviceId,
                        principalTable: "DEVICES",
                        principalColumn: "DEVICE_ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a tag removes its links, but the devices themselves remain.
                    table.ForeignKey(
                        name: "FK_DEVICE_DEVICE_TAG_RELATION_DEVICE_TAG_DeviceTagsId",
                        column: x => x.DeviceTagsId,
                        principalTable: "DEVICE_TAG",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row stores one DATA string for a pair of restore point device and PLUGIN_TYPE.
            // DATA may be NULL and has no length limit in the model.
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
                    // The composite key allows one row per plugin type for each restore point
                    // device. It leads with RESTORE_POINT_DEVICE_ID, which is why no separate
                    // index on that column is created.
                    table.PrimaryKey("PK_RESTORE_POINT_DATA", x => new { x.RESTORE_POINT_DEVICE_ID, x.PLUGIN_TYPE });
                    table.ForeignKey(
                        name: "FK_RESTORE_POINT_DATA_RESTORE_POINT_DEVICE_RESTORE_POINT_DEVICE_ID",
                        column: x => x.RESTORE_POINT_DEVICE_ID,
                        principalTable: "RESTORE_POINT_DEVICE",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The join table between restore point devices and restore point groups uses
            // mixed-case names, unlike the other tables. One restore point device can belong to
            // many groups, and one group can hold many devices.
            migrationBuilder.CreateTable(
                name: "RestorePointDeviceRestorePointGroup",
                columns: table => new
                {
                    RestorePointDevicesId = table.Column<long>(type: "INTEGER", nullable: false),
                    RestorePointGroupsId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key leads with RestorePointDevicesId and so serves lookups from a device
                    // to its groups. The index on RestorePointGroupsId created later covers
                    // lookups from a group.
                    table.PrimaryKey("PK_RestorePointDeviceRestorePointGroup", x => new { x.RestorePointDevicesId, x.RestorePointGroupsId });
                    // Deleting a restore point device, including through the cascade from DEVICES,
                    // removes its group links.
                    table.ForeignKey(
                        name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_DEVICE_RestorePointDevicesId",
                        column: x => x.RestorePointDevicesId,
                        principalTable: "RESTORE_POINT_DEVICE",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a group removes its links but none of the restore point devices.
                    table.ForeignKey(
                        name: "FK_RestorePointDeviceRestorePointGroup_RESTORE_POINT_GROUP_RestorePointGroupsId",
                        column: x => x.RestorePointGroupsId,
                        principalTable: "RESTORE_POINT_GROUP",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_ACCESS_CONTROLS_ACCESS_CONTROL_ID",
                table: "ACCESS_CONTROLS",
                column: "ACCESS_CONTROL_ID",
                unique: true);

            // This non-unique index on the foreign key speeds finding a device's access controls,
            // including the lookup SQLite performs during a cascading delete.
            migrationBuilder.CreateIndex(
                name: "IX_ACCESS_CONTROLS_DEVICE_ID",
                table: "ACCESS_CONTROLS",
                column: "DEVICE_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ALARM_ALARM_ID",
                table: "ALARM",
                column: "ALARM_ID");

            // The index on TIMESTAMP_COL lets queries sort or filter alarms by time without
            // scanning the table. The provider writes DateTime text year first, so the text order
            // follows the time order.
            migrationBuilder.CreateIndex(
                name: "IX_ALARM_TIMESTAMP_COL",
                table: "ALARM",
                column: "TIMESTAMP_COL");

            // This unique index enforces one row per setting name. Inserting a second row with an
            // existing DB_KEY fails with a constraint error, so changing a value means updating
            // the existing row.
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

            // SQLite treats NULLs as distinct in a unique index. Any number of rules may have no
            // SID, but two rules with the same non-null SID are rejected.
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

            // This index serves lookups from a device to its tags. Lookups from a tag already use
            // the leading column of the composite key.
            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_DEVICE_TAG_RELATION_DevicesDeviceId",
                table: "DEVICE_DEVICE_TAG_RELATION",
                column: "DevicesDeviceId");

            // Model names must be unique. With SQLite's default BINARY collation the comparison is
            // exact, so names that differ only in case count as different.
            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_MODEL_NAME",
                table: "DEVICE_MODEL",
                column: "NAME",
                unique: true);

            // This index serves lookups by REPLACEMENT, which the (REPLACED, REPLACEMENT) key
            // cannot serve because REPLACEMENT is not its leading column.
            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_MODEL_REPLACEMENTS_REPLACEMENT",
                table: "DEVICE_MODEL_REPLACEMENTS",
                column: "REPLACEMENT");

            migrationBuilder.CreateIndex(
                name: "IX_DEVICE_NETWORK_SETTING_DEVICE_ID",
                table: "DEVICE_NETWORK_SETTING",
                column: "DEVICE_ID",
                unique: true);

            // Tag names must be unique, using the same exact, case-sensitive comparison as model
            // names.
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

            // MACADDRESS is nullable yet unique, so many devices may lack a MAC while each
            // non-null value may appear only once. The comparison is exact text, so the same
            // address written in another case or with other separators is not seen as a duplicate.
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

            // This index enforces unique setting names in LOG_APP_SETTINGS, independently of the
            // matching index on APP_SETTINGS.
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

            // This non-unique index on the foreign key speeds collecting one log entry's key-value
            // rows and the cascade on delete.
            migrationBuilder.CreateIndex(
                name: "IX_LOG_KEY_VALUE_LOG_ID",
                table: "LOG_KEY_VALUE",
                column: "LOG_ID");

            migrationBuilder.CreateIndex(
                name: "IX_LOG_OBJECT_LOG_ID",
                table: "LOG_OBJECT",
                column: "LOG_ID",
                unique: true);

            // An empty descending array tells EF Core to make every column of the index
            // descending. This single-column index on TIME_STAMP therefore sorts newest first.
            migrationBuilder.CreateIndex(
                name: "IX_LOG_OBJECT_TIME_STAMP",
                table: "LOG_OBJECT",
                column: "TIME_STAMP",
                descending: new bool[0]);

            // SID is required and unique, so each security identifier maps to exactly one identity
            // row.
            migrationBuilder.CreateIndex(
                name: "IX_PRINCIPAL_IDENTITY_SID",
                table: "PRINCIPAL_IDENTITY",
                column: "SID",
                unique: true);

            // This index on DEVICE_ID is non-unique, so one device can own many restore point
            // device rows. It also speeds the cascade from DEVICES.
            migrationBuilder.CreateIndex(
                name: "IX_RESTORE_POINT_DEVICE_DEVICE_ID",
                table: "RESTORE_POINT_DEVICE",
                column: "DEVICE_ID");

            // This index serves lookups from a group to its restore point devices, the direction
            // the composite key does not lead with.
            migrationBuilder.CreateIndex(
                name: "IX_RestorePointDeviceRestorePointGroup_RestorePointGroupsId",
                table: "RestorePointDeviceRestorePointGroup",
                column: "RestorePointGroupsId");

            migrationBuilder.CreateIndex(
                name: "IX_TRIGGER_CAPABILITIES_DEVICE_ID",
                table: "TRIGGER_CAPABILITIES",
                column: "DEVICE_ID",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_VAPIX_PROPERTIES_DEVICE_ID",
                table: "VAPIX_PROPERTIES",
                column: "DEVICE_ID",
                unique: true);
        }
    }
}
