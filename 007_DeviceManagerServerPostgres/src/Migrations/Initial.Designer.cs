using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace DeviceManagerServer.Postgres.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // PostgreSQL truncates identifiers longer than 63 bytes. EF Core shortens generated
            // constraint and index names to fit, so long table and column names do not produce
            // clashing truncated names.
            modelBuilder
                .HasAnnotation("ProductVersion", "9.0.9")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Integer keys marked as generated become identity columns created BY DEFAULT. An
            // insert may still supply an explicit id, but doing so does not advance the identity
            // sequence, and later generated ids can then collide with it.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // This join table and the other join table have no CLR entity type; EF Core uses a
            // shared dictionary entity to manage them.
            modelBuilder.Entity("DEVICE_DEVICE_TAG_RELATION", b =>
                {
                    b.Property<int>("DeviceTagsId")
                        .HasColumnType("integer");

                    b.Property<int>("DevicesDeviceId")
                        .HasColumnType("integer");

                    // The key is ordered (tag, device), so lookups by tag use the primary key
                    // index. The index on DevicesDeviceId is what makes "tags of a device" queries
                    // and device-delete cascades avoid a full scan.
                    b.HasKey("DeviceTagsId", "DevicesDeviceId");

                    b.HasIndex("DevicesDeviceId");

                    b.ToTable("DEVICE_DEVICE_TAG_RELATION");
                });

            modelBuilder.Entity("DEVICE_MODEL_REPLACEMENTS", b =>
                {
                    b.Property<int>("REPLACED")
                        .HasColumnType("integer");

                    b.Property<int>("REPLACEMENT")
                        .HasColumnType("integer");

                    // The key order (REPLACED, REPLACEMENT) serves lookups by the replaced model.
                    // The separate REPLACEMENT index serves the reverse lookup and the cascade
                    // when a replacement model is deleted.
                    b.HasKey("REPLACED", "REPLACEMENT");

                    b.HasIndex("REPLACEMENT");

                    b.ToTable("DEVICE_MODEL_REPLACEMENTS");
                });

            // Each access control row belongs to exactly one device through DEVICE_ID.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.AccessControl", b =>
                {
                    b.Property<int>("AccessControlId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ACCESS_CONTROL_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("AccessControlId"));

                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.HasKey("AccessControlId");

                    // This unique index is on the same column as the primary key.
                    b.HasIndex("AccessControlId")
                        .IsUnique();

                    b.HasIndex("DeviceId");

                    // Passing a null schema places the table in the connection's default schema,
                    // normally public.
                    b.ToTable("ACCESS_CONTROLS", (string)null);
                });

            // ALARM_ID has no value generation, so the Guid must be assigned before the alarm is
            // saved. An all-default Guid would be saved as a real key.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.Alarm", b =>
                {
                    b.Property<Guid>("AlarmId")
                        .HasColumnType("uuid")
                        .HasColumnName("ALARM_ID");

                    b.Property<bool>("Acknowledged")
                        .HasColumnType("boolean")
                        .HasColumnName("ACKNOWLEDGED");

                    b.Property<int>("AlarmProcedureId")
                        .HasColumnType("integer")
                        .HasColumnName("ALARM_PROCEDURE_ID");

                    b.Property<int>("AlarmType")
                        .HasColumnType("integer")
                        .HasColumnName("ALARM_TYPE");

                    // The text columns have no IsRequired, and nullable reference types are
                    // disabled here, so they accept NULL. A value longer than 255 characters fails
                    // when it is written.
                    b.Property<string>("Description")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DESCRIPTION");

                    b.Property<int>("RuleId")
                        .HasColumnType("integer")
                        .HasColumnName("RULE_ID");

                    b.Property<string>("RuleName")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("RULE_NAME");

                    // PostgreSQL stores timestamp with time zone as a UTC instant. Npgsql rejects
                    // DateTime values whose Kind is not Utc for this column type unless legacy
                    // timestamp behaviour is enabled, so callers should write UTC.
                    b.Property<DateTime>("TimeStamp")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("TIMESTAMP_COL");

                    b.Property<string>("Title")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("TITLE");

                    b.Property<int>("TriggerType")
                        .HasColumnType("integer")
                        .HasColumnName("TRIGGER_TYPE");

                    b.HasKey("AlarmId");

                    b.HasIndex("AlarmId");

                    // This index supports range and ordering queries by alarm time. Ascending
                    // order still serves newest-first scans by reading it backwards.
                    b.HasIndex("TimeStamp");

                    b.ToTable("ALARM", (string)null);
                });

            // APP_SETTINGS and LOG_APP_SETTINGS have the same shape but are separate tables, and a
            // key may exist in both.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.AppSetting", b =>
                {
                    b.Property<int>("SettingId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("SETTING_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("SettingId"));

                    b.Property<string>("DbKey")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)")
                        .HasColumnName("DB_KEY");

                    // The value is unbounded text and nullable, so a key can exist with no value.
                    b.Property<string>("DbValue")
                        .HasColumnType("text")
                        .HasColumnName("DB_VALUE");

                    b.HasKey("SettingId");

                    // Setting keys are unique and required. A second insert with an existing
                    // DB_KEY fails, so writers must update the existing row instead.
                    b.HasIndex("DbKey")
                        .IsUnique();

                    b.HasIndex("SettingId")
                        .IsUnique();

                    b.ToTable("APP_SETTINGS", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.AuthorizationRule", b =>
                {
                    // Id has no explicit column name, so the column is the case-sensitive "Id",
                    // unlike the upper-case names used elsewhere in this table.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Domain")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DOMAIN");

                    b.Property<string>("FullName")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("FULLNAME");

                    b.Property<bool>("IsProtected")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_PROTECTED");

                    b.Property<bool>("IsUser")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_USER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("NAME");

                    b.Property<string>("Sid")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("SID");

                    b.HasKey("Id");

                    // SID is nullable, so several rules without a SID are allowed, but each
                    // non-null SID may appear only once.
                    b.HasIndex("Sid")
                        .IsUnique();

                    b.ToTable("AUTHORIZATION_RULE", (string)null);
                });

            // Devices are the root of the device graph. Deleting one cascades to access controls,
            // the one-to-one setting tables, tag links and restore points.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.Device", b =>
                {
                    b.Property<int>("DeviceId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("DeviceId"));

                    // ADDRESS is the only required text on a device, so a device cannot be saved
                    // without it.
                    b.Property<string>("Address")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("ADDRESS");

                    b.Property<int?>("ApiMode")
                        .HasColumnType("integer")
                        .HasColumnName("API_MODE");

                    b.Property<string>("DevicePassword")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DEVICE_PASSWORD");

                    b.Property<string>("DeviceUsername")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DEVICE_USERNAME");

                    b.Property<string>("FirmwareVersion")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("FIRMWARE_VERSION");

                    b.Property<string>("Hostname")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HOSTNAME");

                    // The ports are nullable integers with no range check, so the valid port range
                    // of 1 to 65535 is not enforced by the database.
                    b.Property<int?>("HttpPort")
                        .HasColumnType("integer")
                        .HasColumnName("HTTP_PORT");

                    b.Property<int?>("HttpsPort")
                        .HasColumnType("integer")
                        .HasColumnName("HTTPS_PORT");

                    b.Property<string>("InterfaceId")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("INTERFACE_ID");

                    b.Property<string>("Macaddress")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("MACADDRESS");

                    b.Property<string>("Manufacturer")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("MANUFACTURER");

                    b.Property<string>("Model")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("MODEL");

                    b.Property<string>("ProductType")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("PRODUCT_TYPE");

                    b.Property<int?>("SecurityMode")
                        .HasColumnType("integer")
                        .HasColumnName("SECURITY_MODE");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    // PostgreSQL treats NULLs as distinct in a unique index, so any number of
                    // devices may have no MAC address. Two devices with the same non-null text
                    // collide. The comparison is case- and format-sensitive, so "AA-BB" and
                    // "aa:bb" count as different values.
                    b.HasIndex("Macaddress")
                        .IsUnique();

                    b.ToTable("DEVICES", (string)null);
                });

            // DeviceAlarm rows copy the address and MAC of a device as text and have no foreign
            // key to DEVICES. They stay in place when a device is deleted.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceAlarm", b =>
                {
                    b.Property<Guid>("AlarmId")
                        .HasColumnType("uuid")
                        .HasColumnName("ALARM_ID");

                    b.Property<string>("Address")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("ADDRESS");

                    b.Property<string>("MacAddress")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("MACADDRESS");

                    b.HasKey("AlarmId");

                    b.HasIndex("AlarmId");

                    b.ToTable("DEVICE_ALARM", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceCertificateSetting", b =>
                {
                    // DEVICE_ID is not generated here; it must equal an existing device id.
                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<string>("Dot1XClientCertificateIdentity")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DOT1X_CLIENT_CERTIFICATE_IDENTITY");

                    b.Property<string>("HttpsServerCertificateIdentity")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HTTPS_SERVER_CERTIFICATE_IDENTITY");

                    // The nullable flags give three states: true, false, and NULL for not known.
                    b.Property<bool?>("IsDot1XEnabled")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_DOT1X_ENABLED");

                    b.Property<bool?>("IsDot1XSupported")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_DOT1X_SUPPORTED");

                    b.Property<bool?>("IsHttpsEnabled")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_HTTPS_ENABLED");

                    b.Property<bool?>("IsHttpsSupported")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_HTTPS_SUPPORTED");

                    // With a store default, EF Core leaves the column out of the INSERT when the
                    // property holds the CLR default of 0, so the database writes 2 instead. A
                    // value of 0 is never written on insert through EF. Any other value, such as
                    // 3, is sent as given.
                    b.Property<int>("MaxEapolVersionSupported")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(2)
                        .HasColumnName("MAX_EAPOL_VERSION_SUPPORTED");

                    // SOONEST_NOT_AFTER is nullable, so a device with no known certificate expiry
                    // stores NULL instead of a sentinel date.
                    b.Property<DateTime?>("SoonestNotAfter")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("SOONEST_NOT_AFTER");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    b.ToTable("DEVICE_CERTIFICATE_SETTINGS", (string)null);
                });

            // DEVICE_MODEL names are unique up to 150 characters, and the comparison is
            // case-sensitive.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // The id given by the API is kept separate from the identity key and is not
                    // unique.
                    b.Property<int?>("ApiProvidedId")
                        .HasColumnType("integer")
                        .HasColumnName("API_PROVIDED_ID");

                    b.Property<DateTime?>("EndOfLife")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("END_OF_LIFE");

                    b.Property<DateTime?>("EndOfSoftwareSupport")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("END_OF_SOFTWARE_SUPPORT");

                    b.Property<DateTime?>("EndOfSupport")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("END_OF_SUPPORT");

                    // No column name is set, so this column is the case-sensitive
                    // "IsSupportInfoSynced". It is not nullable, so new rows get false unless set.
                    b.Property<bool>("IsSupportInfoSynced")
                        .HasColumnType("boolean");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(150)
                        .HasColumnType("character varying(150)")
                        .HasColumnName("NAME");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("DEVICE_MODEL", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceNetworkSetting", b =>
                {
                    // Network settings share the device id as their key, so a device has one row
                    // at most.
                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<string>("CurrentDefaultRouter")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("CURRENT_DEFAULT_ROUTER");

                    b.Property<string>("CurrentIpAddress")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("CURRENT_IPADDRESS");

                    b.Property<string>("CurrentSubnetMask")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("CURRENT_SUBNET_MASK");

                    // A NULL here means DHCP use is not known. In that case, both the current and
                    // static address fields may be filled.
                    b.Property<bool?>("IsUsingDhcp")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_USING_DHCP");

                    b.Property<string>("StaticDefaultRouter")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("STATIC_DEFAULT_ROUTER");

                    b.Property<string>("StaticIpAddress")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("STATIC_IPADDRESS");

                    b.Property<string>("StaticSubnetMask")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("STATIC_SUBNET_MASK");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    b.ToTable("DEVICE_NETWORK_SETTING", (string)null);
                });

            // Tag names are required and unique, and the comparison is case-sensitive, so "Lobby"
            // and "lobby" are two different tags.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceTag", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("NAME");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("DEVICE_TAG", (string)null);
                });

            // The warranty row shares the device id as its key. The boolean and date fields are
            // nullable and use NULL for unknown.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceWarranty", b =>
                {
                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<DateTime?>("ExpireDate")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("EXPIRE_DATE");

                    b.Property<bool?>("ExpireDateExtended")
                        .HasColumnType("boolean")
                        .HasColumnName("EXPIRE_DATE_EXTENDED");

                    b.Property<DateTime?>("LastSync")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("LAST_SYNC");

                    b.Property<bool?>("NoWarrantyInfo")
                        .HasColumnType("boolean")
                        .HasColumnName("NO_WARRANTY_INFO");

                    b.Property<DateTime?>("PendingReadyTime")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("PENDING_READY_TIME");

                    b.Property<bool?>("RmaReplacement")
                        .HasColumnType("boolean")
                        .HasColumnName("RMA_REPLACEMENT");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("START_DATE");

                    // The number of warranty years is a whole number with no range check.
                    b.Property<int?>("WarrantyYears")
                        .HasColumnType("integer")
                        .HasColumnName("WARRANTY_YEARS");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    b.ToTable("DEVICE_WARRANTY", (string)null);
                });

            // FIRMWARE_INFO has no foreign key to devices or models. It is linked to them only by
            // the hardware ids and version text.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.FirmwareInfo", b =>
                {
                    b.Property<int>("FirmwareInfoId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("FIRMWARE_INFO_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("FirmwareInfoId"));

                    b.Property<string>("DownloadPath")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DOWNLOAD_PATH");

                    b.Property<string>("FilePath")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("FILEPATH");

                    // The file size uses bigint so that sizes above 2,147,483,647 bytes fit.
                    b.Property<long?>("FileSize")
                        .HasColumnType("bigint")
                        .HasColumnName("FILESIZE");

                    b.Property<int?>("FirmwareId")
                        .HasColumnType("integer")
                        .HasColumnName("FIRMWARE_ID");

                    b.Property<int>("FirmwareStatus")
                        .HasColumnType("integer")
                        .HasColumnName("FIRMWARE_STATUS");

                    b.Property<string>("FirmwareVersion")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("FIRMWARE_VERSION");

                    // HARDWARE_IDS is required text of up to 255 characters, holding all ids in a
                    // single value.
                    b.Property<string>("HardwareIds")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HARDWARE_IDS");

                    b.Property<string>("Hash")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HASH");

                    b.Property<bool>("IsLocal")
                        .HasColumnType("boolean")
                        .HasColumnName("IS_LOCAL");

                    b.Property<string>("Track")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("TRACK");

                    b.HasKey("FirmwareInfoId");

                    b.HasIndex("FirmwareInfoId")
                        .IsUnique();

                    b.ToTable("FIRMWARE_INFO", (string)null);
                });

            // INTERNAL_USERS has a nullable DEVICE_ID with no foreign key, so its rows remain when
            // a device is deleted.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.InternalUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int?>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<string>("Password")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("PASSWORD");

                    b.Property<string>("Username")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("USERNAME");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("INTERNAL_USERS", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.JobLastRun", b =>
                {
                    // The job name itself is the key, and it has no value generation. Each job has
                    // exactly one last-run row, which is overwritten on later runs. The name is
                    // limited to 128 characters.
                    b.Property<string>("Key")
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)")
                        .HasColumnName("KEY");

                    b.Property<DateTime>("Timestamp")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("TIMESTAMP");

                    b.HasKey("Key");

                    b.ToTable("JOB_LAST_RUN", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.KeyValue", b =>
                {
                    // The key is caller-supplied text of up to 128 characters, with one row per
                    // key. The value is required, so an absent value cannot be stored as NULL.
                    b.Property<string>("Key")
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)")
                        .HasColumnName("KEY");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("VALUE");

                    b.HasKey("Key");

                    b.ToTable("KEY_VALUE", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.LogAppSetting", b =>
                {
                    b.Property<int>("SettingId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("SETTING_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("SettingId"));

                    b.Property<string>("DbKey")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)")
                        .HasColumnName("DB_KEY");

                    b.Property<string>("DbValue")
                        .HasColumnType("text")
                        .HasColumnName("DB_VALUE");

                    b.HasKey("SettingId");

                    // Log setting keys follow the same rule as APP_SETTINGS: required and unique,
                    // so a write for an existing key must be an update.
                    b.HasIndex("DbKey")
                        .IsUnique();

                    b.HasIndex("SettingId")
                        .IsUnique();

                    b.ToTable("LOG_APP_SETTINGS", (string)null);
                });

            // Each LOG_KEY_VALUE row belongs to one LOG_OBJECT. The LOG_ID index serves the
            // cascade when a log is deleted.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.LogKeyValue", b =>
                {
                    b.Property<int>("KeyValueId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("KEY_VALUE_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("KeyValueId"));

                    // This property has no explicit column name, so the column is created as "Key"
                    // with that exact casing. PostgreSQL then needs it quoted in raw SQL. The same
                    // applies to "Value" below.
                    b.Property<int?>("Key")
                        .HasColumnType("integer");

                    b.Property<int>("LogId")
                        .HasColumnType("integer")
                        .HasColumnName("LOG_ID");

                    b.Property<string>("Value")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)");

                    b.HasKey("KeyValueId");

                    b.HasIndex("KeyValueId")
                        .IsUnique();

                    b.HasIndex("LogId");

                    b.ToTable("LOG_KEY_VALUE", (string)null);
                });

            // LOG_TYPE and TIME_STAMP are nullable, so a log object can be saved with neither set.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.LogObject", b =>
                {
                    b.Property<int>("LogId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("LOG_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("LogId"));

                    b.Property<int?>("LogType")
                        .HasColumnType("integer")
                        .HasColumnName("LOG_TYPE");

                    b.Property<DateTime?>("TimeStamp")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("TIME_STAMP");

                    b.HasKey("LogId");

                    b.HasIndex("LogId")
                        .IsUnique();

                    // The descending order matches newest-first reads of logs. TIME_STAMP is
                    // nullable, and in a descending btree NULLs sort first by default.
                    b.HasIndex("TimeStamp")
                        .IsDescending();

                    b.ToTable("LOG_OBJECT", (string)null);
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.PrincipalIdentity", b =>
                {
                    b.Property<int>("PrincipalIdentityId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("PRINCIPAL_IDENTITY_ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("PrincipalIdentityId"));

                    // The .NET property Domain maps to the column DOMAIN_COL.
                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DOMAIN_COL");

                    b.Property<string>("LongName")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("LONG_NAME");

                    b.Property<string>("Sid")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("SID");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("USERNAME");

                    b.HasKey("PrincipalIdentityId");

                    // Here SID is required, so every principal identity has a distinct SID and a
                    // second insert with the same value fails.
                    b.HasIndex("Sid")
                        .IsUnique();

                    b.ToTable("PRINCIPAL_IDENTITY", (string)null);
                });

            // The DATA column is unbounded text and required, so an empty plugin payload must be
            // stored as text, not as NULL.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointData", b =>
                {
                    b.Property<int>("RestorePointDeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("RESTORE_POINT_DEVICE_ID");

                    b.Property<int>("PluginType")
                        .HasColumnType("integer")
                        .HasColumnName("PLUGIN_TYPE");

                    b.Property<string>("Data")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("DATA");

                    // The composite key allows one DATA row per plugin type per restore point
                    // device. Saving a second row for the same pair fails with a key violation
                    // rather than appending. For example, (5, 2) can exist once, while (5, 3) is a
                    // separate row.
                    b.HasKey("RestorePointDeviceId", "PluginType");

                    b.ToTable("RESTORE_POINT_DATA", (string)null);
                });

            // A restore point device records the device model and firmware as text at capture
            // time. These values are not linked to DEVICE_MODEL or FIRMWARE_INFO.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointDevice", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<string>("DeviceModel")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DEVICE_MODEL");

                    b.Property<string>("FirmwareVersion")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("FIRMWARE_VERSION");

                    b.HasKey("Id");

                    // This index serves lookups of restore points by device and the cascade when a
                    // device is deleted.
                    b.HasIndex("DeviceId");

                    b.ToTable("RESTORE_POINT_DEVICE", (string)null);
                });

            // Groups have no direct device key. They reach devices only through the link table.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("DESCRIPTION");

                    // Thirty-six characters fits the hyphenated text form of a GUID. The value is
                    // stored as text, so comparisons are case-sensitive string matches, not uuid
                    // comparisons.
                    b.Property<string>("GlobalId")
                        .IsRequired()
                        .HasMaxLength(36)
                        .HasColumnType("character varying(36)")
                        .HasColumnName("GLOBAL_ID");

                    b.Property<DateTime>("Timestamp")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("TIME_STAMP");

                    b.Property<int>("Type")
                        .HasColumnType("integer")
                        .HasColumnName("TYPE");

                    b.HasKey("Id");

                    b.ToTable("RESTORE_POINT_GROUP", (string)null);
                });

            // Trigger capabilities use the device id as their key, one row per device. The flags
            // are not nullable and default to false.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.TriggerCapability", b =>
                {
                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<bool>("HasCrossLine")
                        .HasColumnType("boolean")
                        .HasColumnName("HAS_CROSSLINE");

                    b.Property<bool>("HasDeviceEventSupport")
                        .HasColumnType("boolean")
                        .HasColumnName("HAS_DEVICE_EVENT_SUPPORT");

                    b.Property<bool>("HasTampering")
                        .HasColumnType("boolean")
                        .HasColumnName("HAS_TAMPERING");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    b.ToTable("TRIGGER_CAPABILITIES", (string)null);
                });

            // VAPIX_PROPERTIES is one row per device keyed by the device id. Most fields are kept
            // as raw text rather than parsed values.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.VapixProperty", b =>
                {
                    b.Property<int>("DeviceId")
                        .HasColumnType("integer")
                        .HasColumnName("DEVICE_ID");

                    b.Property<string>("Architecture")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("ARCHITECTURE");

                    b.Property<string>("EmbeddedDevelopmentVersionText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("EMBEDDED_DEVELOPMENT_VERSION_TEXT");

                    b.Property<string>("HardwareId")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HARDWARE_ID");

                    b.Property<string>("HasFailoverRecordingText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HAS_FAILOVER_RECORDING_TEXT");

                    b.Property<bool?>("HasMetadataApplication")
                        .HasColumnType("boolean")
                        .HasColumnName("HAS_METADATA_APPLICATION");

                    b.Property<string>("HasMetadataStreamingText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HAS_METADATA_STREAMING_TEXT");

                    b.Property<string>("HasOnvifText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HAS_ONVIF_TEXT");

                    b.Property<string>("HttpApiVersionText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("HTTP_API_VERSION_TEXT");

                    b.Property<string>("ImageMotionDetectionText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("IMAGE_MOTION_DETECTION_TEXT");

                    b.Property<string>("ImageSourceMotionDetectionText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("IMAGE_SOURCE_MOTION_DETECTION_TEXT");

                    b.Property<string>("MotionText")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("MOTION_TEXT");

                    b.Property<string>("RecordingDefaultDiskId")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("RECORDING_DEFAULT_DISK_ID");

                    b.Property<string>("UpnpFriendlyName")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)")
                        .HasColumnName("UPNP_FRIENDLY_NAME");

                    b.HasKey("DeviceId");

                    b.HasIndex("DeviceId")
                        .IsUnique();

                    b.ToTable("VAPIX_PROPERTIES", (string)null);
                });

            modelBuilder.Entity("RestorePointDeviceRestorePointGroup", b =>
                {
                    b.Property<int>("RestorePointDevicesId")
                        .HasColumnType("integer");

                    b.Property<int>("RestorePointGroupsId")
                        .HasColumnType("integer");

                    // The key is ordered (device, group), so the primary key index already serves
                    // lookups by device. The extra index below covers lookups by group. Swapping
                    // the key order would leave device lookups without an index.
                    b.HasKey("RestorePointDevicesId", "RestorePointGroupsId");

                    b.HasIndex("RestorePointGroupsId");

                    b.ToTable("RestorePointDeviceRestorePointGroup");
                });

            modelBuilder.Entity("DEVICE_DEVICE_TAG_RELATION", b =>
                {
                    // Tag-to-device links are removed when either the tag or the device is
                    // deleted. The tag and device rows themselves are not affected by deleting a
                    // link.
                    b.HasOne("DeviceManagerServer.Models.Entities.DeviceTag", null)
                        .WithMany()
                        .HasForeignKey("DeviceTagsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("DeviceManagerServer.Models.Entities.Device", null)
                        .WithMany()
                        .HasForeignKey("DevicesDeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("DEVICE_MODEL_REPLACEMENTS", b =>
                {
                    // Both ends of a replacement pair point at DEVICE_MODEL, and both cascade.
                    // Deleting a model therefore removes every pair where it is the replaced model
                    // and every pair where it is the replacement. Pair order matters: (A, B) and
                    // (B, A) are different rows, so A replaced by B does not imply B replaced by
                    // A.
                    b.HasOne("DeviceManagerServer.Models.Entities.DeviceModel", null)
                        .WithMany()
                        .HasForeignKey("REPLACED")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("DeviceManagerServer.Models.Entities.DeviceModel", null)
                        .WithMany()
                        .HasForeignKey("REPLACEMENT")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.AccessControl", b =>
                {
                    // Access controls belong to one device and are deleted with it. DEVICE_ID is
                    // not nullable, so an access control cannot exist without a device.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithMany("Accesscontrols")
                        .HasForeignKey("DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceAlarm", b =>
                {
                    // Each alarm has at most one DeviceAlarm row, because the DeviceAlarm key is
                    // also the foreign key to Alarm. Deleting an alarm deletes its DeviceAlarm
                    // row. ALARM_ID has no value generation, so both rows must be given the same
                    // Guid by the caller before saving.
                    b.HasOne("DeviceManagerServer.Models.Entities.Alarm", "Alarm")
                        .WithOne("DeviceAlarm")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.DeviceAlarm", "AlarmId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Alarm");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceCertificateSetting", b =>
                {
                    // DeviceCertificateSetting uses the device id as both its key and its foreign
                    // key, so a device has at most one row here. The row must be inserted after
                    // its DEVICES row exists, and it is removed when the device is deleted.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithOne("DeviceCertificateSetting")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.DeviceCertificateSetting", "DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceNetworkSetting", b =>
                {
                    // Network settings are one-to-one with a device and are deleted with it.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithOne("DeviceNetworkSetting")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.DeviceNetworkSetting", "DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.DeviceWarranty", b =>
                {
                    // The warranty is one-to-one with a device and is deleted with it.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithOne("DeviceWarranty")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.DeviceWarranty", "DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.LogKeyValue", b =>
                {
                    // Deleting a log object deletes all of its key-value rows.
                    b.HasOne("DeviceManagerServer.Models.Entities.LogObject", "Log")
                        .WithMany("LogKeyValues")
                        .HasForeignKey("LogId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Log");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointData", b =>
                {
                    // Restore point data belongs to one RestorePointDevice and is deleted with it.
                    // Deleting a Device cascades to its RestorePointDevice rows and then to their
                    // data, so a device delete can remove a deep tree of rows in one statement.
                    b.HasOne("DeviceManagerServer.Models.Entities.RestorePointDevice", "RestorePointDevice")
                        .WithMany("RestorePointData")
                        .HasForeignKey("RestorePointDeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("RestorePointDevice");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointDevice", b =>
                {
                    // Deleting a device deletes its restore point devices. Those deletes cascade
                    // further to their data and their group links.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithMany("RestorePoints")
                        .HasForeignKey("DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.TriggerCapability", b =>
                {
                    // Trigger capabilities are one-to-one with a device and are deleted with it.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithOne("TriggerCapability")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.TriggerCapability", "DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.VapixProperty", b =>
                {
                    // VAPIX properties are one-to-one with a device and are deleted with it.
                    b.HasOne("DeviceManagerServer.Models.Entities.Device", "Device")
                        .WithOne("VapixProperty")
                        .HasForeignKey("DeviceManagerServer.Models.Entities.VapixProperty", "DeviceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Device");
                });

            modelBuilder.Entity("RestorePointDeviceRestorePointGroup", b =>
                {
                    // The many-to-many link between restore point devices and groups cascades from
                    // both sides. Deleting either a device entry or a group removes only the link
                    // rows; the other side is kept even if it is left with no links.
                    b.HasOne("DeviceManagerServer.Models.Entities.RestorePointDevice", null)
                        .WithMany()
                        .HasForeignKey("RestorePointDevicesId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("DeviceManagerServer.Models.Entities.RestorePointGroup", null)
                        .WithMany()
                        .HasForeignKey("RestorePointGroupsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.Alarm", b =>
                {
                    b.Navigation("DeviceAlarm");
                });

            // These navigations on Device are the inverse sides of the relationships configured
            // above. Renaming one here without renaming it on the dependent side breaks the
            // pairing.
            modelBuilder.Entity("DeviceManagerServer.Models.Entities.Device", b =>
                {
                    b.Navigation("Accesscontrols");

                    b.Navigation("DeviceCertificateSetting");

                    b.Navigation("DeviceNetworkSetting");

                    b.Navigation("DeviceWarranty");

                    b.Navigation("RestorePoints");

                    b.Navigation("TriggerCapability");

                    b.Navigation("VapixProperty");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.LogObject", b =>
                {
                    b.Navigation("LogKeyValues");
                });

            modelBuilder.Entity("DeviceManagerServer.Models.Entities.RestorePointDevice", b =>
                {
                    b.Navigation("RestorePointData");
                });
#pragma warning restore 612, 618
        }
    }
}
