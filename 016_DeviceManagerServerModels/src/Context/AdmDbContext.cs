/*
 * Defines the Entity Framework Core model for the device manager's database, layered on ASP.NET
 * Core Identity's own tables. The DbSets expose the entities, and OnModelCreating maps them to
 * upper-case table and column names, keys, indexes, length limits and relationships. Much of the
 * device data hangs off Device through tables whose primary key is also their foreign key to
 * DEVICES, so deleting a device removes those rows with it. The method's order matters: Identity's
 * configuration runs first, then the application's entities, and last a pass that attaches a
 * DateTime converter when the provider is PostgreSQL.
 */
using System;
using System.Collections.Generic;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Models.IdentityRoles;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Models.Context
{
    /// <summary>
    /// Derives from the non-generic IdentityDbContext, so the standard Identity user, role, claim,
    /// login and token tables are part of every model built from this context.
    /// </summary>
    public class AdmDbContext : IdentityDbContext
    {
        /// <summary>
        /// Passes no options to the base, so a context made this way has no provider or connection
        /// from this constructor. OnModelCreating reads Database.ProviderName, which needs a
        /// provider to be configured before the model is built.
        /// </summary>
        public AdmDbContext()

        {
        }
        /// <summary>
        /// Carries the provider and connection chosen by the caller, for example through dependency
        /// injection. The PostgreSQL check in OnModelCreating depends on the provider these options
        /// name.
        /// </summary>
        public AdmDbContext(DbContextOptions<AdmDbContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// The DbSets are virtual, so a subclass or proxy can override them. Firmware and
        /// FirmwareHwId have no DbSet here, but OnModelCreating still maps them, so they are
        /// reached through Set&lt;T&gt;().
        /// </summary>
        public virtual DbSet<AuthorizationRule> AuthorizationRules { get; set; }
        public virtual DbSet<AccessControl> Accesscontrols { get; set; }
        public virtual DbSet<AppSetting> Appsettings { get; set; }        
        public virtual DbSet<Device> Devices { get; set; }
        public virtual DbSet<DeviceCertificateSetting> DeviceCertificatesettings { get; set; }
        public virtual DbSet<DeviceNetworkSetting> DeviceNetworksettings { get; set; }
        public virtual DbSet<DeviceTag> DeviceTags { get; set; }
        public virtual DbSet<DeviceWarranty> DeviceWarranties { get; set; }
        public virtual DbSet<FirmwareInfo> Firmwareinfos { get; set; }
        public virtual DbSet<InternalUser> Internalusers { get; set; }
        public virtual DbSet<JobLastRun> JobLastRuns { get; set; }
        public virtual DbSet<KeyValue> KeyValues { get; set; }
        public virtual DbSet<PrincipalIdentity> Principalidentities { get; set; }
        public virtual DbSet<TriggerCapability> TriggerCapabilities { get; set; }
        public virtual DbSet<VapixProperty> Vapixproperties { get; set; }
        public virtual DbSet<Alarm> Alarms {  get; set; }
        public virtual DbSet<LogAppSetting> LogAppsettings { get; set; }
        public virtual DbSet<LogKeyValue> Logkeyvalues { get; set; }
        public virtual DbSet<LogObject> LogObjects { get; set; }

        /// <summary>
        /// Holds the optional device details of an Alarm. It shares the alarm's key rather than
        /// having an id of its own.
        /// </summary>
        public virtual DbSet<DeviceAlarm> DeviceAlarms { get; set; }
        
        /// <summary>
        /// The restore point tables: RestorePointDevice rows belong to a Device, and
        /// RestorePointData rows belong to a RestorePointDevice. No link to RestorePointGroup is
        /// configured in this model.
        /// </summary>
        public virtual DbSet<RestorePointGroup> RestorePointGroups { get; set; }
        public virtual DbSet<RestorePointDevice> RestorePointDevices { get; set; }
        public virtual DbSet<RestorePointData> RestorePointData { get; set; }

        /// <summary>
        /// Device models, which can list other models as their replacements through a
        /// self-referencing join table.
        /// </summary>
        public virtual DbSet<DeviceModel> DeviceModel { get; set; }

        /// <summary>
        /// Certificate authorities are keyed by thumbprint. TLS and 802.1X settings point at them
        /// for signing and for verification.
        /// </summary>
        public virtual DbSet<CertificateAuthority> CertificateAuthorities { get; set; }
        public virtual DbSet<TlsSetting> TlsSettings { get; set; }
        public virtual DbSet<Dot1XSetting> Dot1XSettings { get; set; }
        public virtual DbSet<DeviceStrictSecurityMode> DeviceStrictSecurityModes { get; set; }

        /// <summary>
        /// Runs once per model build, and EF Core caches the result. Provider-specific choices made
        /// here therefore depend on the provider that is configured when the first context is used.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Must come first. It configures the Identity tables, and the AdmService* entity calls
            // further down add to that configuration rather than replacing it.
            base.OnModelCreating(modelBuilder);

            // Many access-control rows per device. The non-unique DEVICE_ID index serves lookups
            // by device, and the cascade removes a device's rows when the device is deleted.
            modelBuilder.Entity<AccessControl>(entity =>
            {
                entity.HasKey(e => e.AccessControlId);
                entity.ToTable("ACCESS_CONTROLS");
                entity.HasIndex(e => e.DeviceId);
                entity.HasIndex(e => e.AccessControlId).IsUnique();
                entity.Property(e => e.AccessControlId).HasColumnName("ACCESS_CONTROL_ID");
                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");                
                entity.HasOne(d => d.Device)
                    .WithMany(p => p.Accesscontrols)
                    .HasForeignKey(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Key/value application settings. SETTING_ID is the key, and the unique DB_KEY index
            // allows each key name at most once, so writing a key that already exists means
            // updating its row.
            modelBuilder.Entity<AppSetting>(entity =>
            {
                entity.HasKey(e => e.SettingId);

                entity.ToTable("APP_SETTINGS");

                // A second insert with a DB_KEY that is already stored fails on this index. DB_KEY
                // is capped at 128 characters, which keeps the index key bounded.
                entity.HasIndex(e => e.DbKey).IsUnique();

                entity.HasIndex(e => e.SettingId).IsUnique();

                entity.Property(e => e.SettingId).HasColumnName("SETTING_ID");
                entity.Property(e => e.DbKey).HasColumnName("DB_KEY").HasMaxLength(128);
                entity.Property(e => e.DbValue).HasColumnName("DB_VALUE");
            });            

            // Authorization rules are unique by SID, so the same SID cannot be granted twice. Id
            // has no explicit column name and keeps EF Core's default name.
            modelBuilder.Entity<AuthorizationRule>(entity =>
            {
                entity.ToTable("AUTHORIZATION_RULE");
                entity.HasKey(e => e.Id);
                entity.HasIndex(e => e.Sid).IsUnique();
                entity.Property(e => e.Name).HasColumnName("NAME").HasMaxLength(255);
                entity.Property(e => e.Sid).HasColumnName("SID").HasMaxLength(255);
                entity.Property(e => e.Domain).HasColumnName("DOMAIN").HasMaxLength(255);
                entity.Property(e => e.FullName).HasColumnName("FULLNAME").HasMaxLength(255);
                entity.Property(e => e.IsUser).HasColumnName("IS_USER");
                entity.Property(e => e.IsProtected).HasColumnName("IS_PROTECTED");
            });

            // The central device table. Its one-to-one dependents (certificate, network, warranty,
            // trigger, VAPIX and strict-security-mode rows) use DEVICE_ID as both key and foreign
            // key.
            modelBuilder.Entity<Device>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("DEVICES");

                // At most one device per MAC address: adding a device whose Macaddress is already
                // stored fails at SaveChanges. Address is the only device column configured as
                // required.
                entity.HasIndex(e => e.Macaddress).IsUnique();

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.Address).HasColumnName("ADDRESS").HasMaxLength(255).IsRequired();
                entity.Property(e => e.ApiMode).HasColumnName("API_MODE");
                entity.Property(e => e.DevicePassword).HasColumnName("DEVICE_PASSWORD").HasMaxLength(255);
                entity.Property(e => e.DeviceUsername).HasColumnName("DEVICE_USERNAME").HasMaxLength(255);
                entity.Property(e => e.FirmwareVersion).HasColumnName("FIRMWARE_VERSION").HasMaxLength(255);
                entity.Property(e => e.Hostname).HasColumnName("HOSTNAME").HasMaxLength(255);
                entity.Property(e => e.HttpPort).HasColumnName("HTTP_PORT");
                entity.Property(e => e.HttpsPort).HasColumnName("HTTPS_PORT");
                entity.Property(e => e.InterfaceId).HasColumnName("INTERFACE_ID").HasMaxLength(255);
                entity.Property(e => e.Macaddress).HasColumnName("MACADDRESS").HasMaxLength(255);
                entity.Property(e => e.Manufacturer).HasColumnName("MANUFACTURER").HasMaxLength(255);
                entity.Property(e => e.Model).HasColumnName("MODEL").HasMaxLength(255);
                entity.Property(e => e.ProductType).HasColumnName("PRODUCT_TYPE").HasMaxLength(255);
                entity.Property(e => e.SecurityMode).HasColumnName("SECURITY_MODE");
            });

            // Tag names are unique and required, so two tags cannot share a name.
            modelBuilder.Entity<DeviceTag>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.ToTable("DEVICE_TAG");
                entity.HasIndex(e => e.Name).IsUnique();
                entity.Property(e => e.Id).HasColumnName("ID");
                entity.Property(e => e.Name).HasColumnName("NAME").HasMaxLength(255).IsRequired();
                // Many-to-many between tags and devices through a join entity named
                // DEVICE_DEVICE_TAG_RELATION. Its foreign key columns come from EF Core's
                // conventions, because none are named here.
                entity.HasMany(e => e.Devices)
                      .WithMany(e => e.DeviceTags)
                      .UsingEntity("DEVICE_DEVICE_TAG_RELATION");
            });

            // One certificate-settings row per device, keyed by DEVICE_ID.
            modelBuilder.Entity<DeviceCertificateSetting>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("DEVICE_CERTIFICATE_SETTINGS");

                entity.HasIndex(e => e.DeviceId);

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.Dot1XClientCertificateIdentity).HasColumnName("DOT1X_CLIENT_CERTIFICATE_IDENTITY").HasMaxLength(255);
                entity.Property(e => e.HttpsServerCertificateIdentity).HasColumnName("HTTPS_SERVER_CERTIFICATE_IDENTITY").HasMaxLength(255);
                entity.Property(e => e.IsDot1XEnabled).HasColumnName("IS_DOT1X_ENABLED");
                entity.Property(e => e.IsDot1XSupported).HasColumnName("IS_DOT1X_SUPPORTED");
                entity.Property(e => e.IsHttpsEnabled).HasColumnName("IS_HTTPS_ENABLED");
                entity.Property(e => e.IsHttpsSupported).HasColumnName("IS_HTTPS_SUPPORTED");
                // When an insert leaves MaxEapolVersionSupported at its CLR default, EF Core omits
                // the column and the database stores 2. An explicit value equal to that CLR
                // default is treated the same way, so it is also stored as 2.
                entity.Property(e => e.MaxEapolVersionSupported).HasColumnName("MAX_EAPOL_VERSION_SUPPORTED").HasDefaultValue(2);
                entity.Property(e => e.SoonestNotAfter).HasColumnName("SOONEST_NOT_AFTER");

                // The dependent side carries the key, so a settings row cannot exist without its
                // device, and deleting the device deletes the row.
                entity.HasOne(d => d.Device)
                    .WithOne(p => p.DeviceCertificateSetting)
                    .HasForeignKey<DeviceCertificateSetting>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
            // One network-settings row per device, holding both current and static addressing
            // values side by side.
            modelBuilder.Entity<DeviceNetworkSetting>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("DEVICE_NETWORK_SETTING");

                entity.HasIndex(e => e.DeviceId);

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.CurrentDefaultRouter).HasColumnName("CURRENT_DEFAULT_ROUTER").HasMaxLength(255);
                entity.Property(e => e.CurrentIpAddress).HasColumnName("CURRENT_IPADDRESS").HasMaxLength(255);
                entity.Property(e => e.CurrentSubnetMask).HasColumnName("CURRENT_SUBNET_MASK").HasMaxLength(255);
                entity.Property(e => e.IsUsingDhcp).HasColumnName("IS_USING_DHCP");
                entity.Property(e => e.StaticDefaultRouter).HasColumnName("STATIC_DEFAULT_ROUTER").HasMaxLength(255);
                entity.Property(e => e.StaticIpAddress).HasColumnName("STATIC_IPADDRESS").HasMaxLength(255);
                entity.Property(e => e.StaticSubnetMask).HasColumnName("STATIC_SUBNET_MASK").HasMaxLength(255);
                entity.Property(e => e.StaticPrefixLength).HasColumnName("STATIC_PREFIX_LENGTH");
                entity.Property(e => e.CurrentPrefixLength).HasColumnName("CURRENT_PREFIX_LENGTH");

                // The cascade ties this row's lifetime to its device, just as for the other
                // per-device tables.
                entity.HasOne(d => d.Device)
                    .WithOne(p => p.DeviceNetworkSetting)
                    .HasForeignKey<DeviceNetworkSetting>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // One warranty row per device, keyed and linked by DEVICE_ID and removed together with
            // the device.
            modelBuilder.Entity<DeviceWarranty>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("DEVICE_WARRANTY");

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.ExpireDate).HasColumnName("EXPIRE_DATE");
                entity.Property(e => e.ExpireDateExtended).HasColumnName("EXPIRE_DATE_EXTENDED");
                entity.Property(e => e.LastSync).HasColumnName("LAST_SYNC");
                entity.Property(e => e.StartDate).HasColumnName("START_DATE");
                entity.Property(e => e.PendingReadyTime).HasColumnName("PENDING_READY_TIME");
                entity.Property(e => e.WarrantyYears).HasColumnName("WARRANTY_YEARS");
                entity.Property(e => e.NoWarrantyInfo).HasColumnName("NO_WARRANTY_INFO");
                entity.Property(e => e.RmaReplacement).HasColumnName("RMA_REPLACEMENT");
                entity.Property(e => e.NoWarrantyInfo).HasColumnName("NO_WARRANTY_INFO");                

                entity.HasOne(d => d.Device)
                    .WithOne(p => p.DeviceWarranty)
                    .HasForeignKey<DeviceWarranty>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Firmware file records with a generated FIRMWARE_INFO_ID. FirmwareVersion and
            // HardwareIds are required and capped at 255 characters. No relationship to Firmware
            // or Device is configured for this table.
            modelBuilder.Entity<FirmwareInfo>(entity =>
            {
                entity.HasKey(e => e.FirmwareInfoId);

                entity.ToTable("FIRMWARE_INFO");

                entity.HasIndex(e => e.FirmwareInfoId).IsUnique();

                entity.Property(e => e.FirmwareInfoId).HasColumnName("FIRMWARE_INFO_ID");
                entity.Property(e => e.DownloadPath).HasColumnName("DOWNLOAD_PATH").HasMaxLength(255);
                entity.Property(e => e.FilePath).HasColumnName("FILEPATH").HasMaxLength(255);
                entity.Property(e => e.FileSize).HasColumnName("FILESIZE");
                entity.Property(e => e.FirmwareId).HasColumnName("FIRMWARE_ID");
                entity.Property(e => e.FirmwareStatus).HasColumnName("FIRMWARE_STATUS");
                entity.Property(e => e.FirmwareVersion).HasColumnName("FIRMWARE_VERSION").HasMaxLength(255).IsRequired();
                entity.Property(e => e.HardwareIds).HasColumnName("HARDWARE_IDS").HasMaxLength(255).IsRequired();
                entity.Property(e => e.Hash).HasColumnName("HASH").HasMaxLength(255);
                entity.Property(e => e.IsLocal).HasColumnName("IS_LOCAL");
                entity.Property(e => e.Track).HasColumnName("TRACK").HasMaxLength(255);
            });

            // Internal users store a DEVICE_ID column, but no relationship to DEVICES is
            // configured for it here.
            modelBuilder.Entity<InternalUser>(entity =>
            {
                entity.HasKey(e => e.Id);

                entity.ToTable("INTERNAL_USERS");

                entity.HasIndex(e => e.Id).IsUnique();

                entity.Property(e => e.Id).HasColumnName("ID");
                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.Password).HasColumnName("PASSWORD").HasMaxLength(255);
                entity.Property(e => e.Username).HasColumnName("USERNAME").HasMaxLength(255);
            });

            // Last-run timestamps keyed by a string of up to 128 characters. Each key has one row,
            // so recording a later run means updating that row; inserting the same key a second
            // time fails.
            modelBuilder.Entity<JobLastRun>(entity =>
            {
                entity.HasKey(e => e.Key);
                entity.ToTable("JOB_LAST_RUN");
                entity.Property(e => e.Key).HasColumnName("KEY").HasMaxLength(128);
                entity.Property(e => e.Timestamp).HasColumnName("TIMESTAMP");
            });

            // A generic store keyed by a string of up to 128 characters. VALUE is required, so
            // saving a null Value fails.
            modelBuilder.Entity<KeyValue>(entity =>
            {
                entity.HasKey(e => e.Key);
                entity.ToTable("KEY_VALUE");
                entity.Property(e => e.Key).HasColumnName("KEY").HasMaxLength(128);
                entity.Property(e => e.Value).HasColumnName("VALUE").IsRequired();
            });

            // Principal identities are unique by SID. Here the domain column is named DOMAIN_COL,
            // unlike the DOMAIN column of AUTHORIZATION_RULE.
            modelBuilder.Entity<PrincipalIdentity>(entity =>
            {
                entity.HasKey(e => e.PrincipalIdentityId);

                entity.ToTable("PRINCIPAL_IDENTITY");

                entity.HasIndex(e => e.Sid).IsUnique();

                entity.Property(e => e.PrincipalIdentityId).HasColumnName("PRINCIPAL_IDENTITY_ID");
                entity.Property(e => e.Domain).HasColumnName("DOMAIN_COL").HasMaxLength(255);
                entity.Property(e => e.LongName).HasColumnName("LONG_NAME").HasMaxLength(255);
                entity.Property(e => e.Sid).HasColumnName("SID").HasMaxLength(255);
                entity.Property(e => e.Username).HasColumnName("USERNAME").HasMaxLength(255);
            });

            // One trigger-capability row per device, holding boolean flags.
            modelBuilder.Entity<TriggerCapability>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("TRIGGER_CAPABILITIES");

                entity.HasIndex(e => e.DeviceId);

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.HasCrossLine).HasColumnName("HAS_CROSSLINE");
                entity.Property(e => e.HasDeviceEventSupport).HasColumnName("HAS_DEVICE_EVENT_SUPPORT");
                entity.Property(e => e.HasTampering).HasColumnName("HAS_TAMPERING");

                entity.HasOne(d => d.Device)
                    .WithOne(p => p.TriggerCapability)
                    .HasForeignKey<TriggerCapability>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // One row per device holding property values that are mostly stored as text, each
            // capped at 255 characters.
            modelBuilder.Entity<VapixProperty>(entity =>
            {
                entity.HasKey(e => e.DeviceId);

                entity.ToTable("VAPIX_PROPERTIES");

                entity.HasIndex(e => e.DeviceId);

                entity.HasIndex(e => e.DeviceId).IsUnique();

                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.Architecture).HasColumnName("ARCHITECTURE").HasMaxLength(255);
                entity.Property(e => e.EmbeddedDevelopmentVersionText).HasColumnName("EMBEDDED_DEVELOPMENT_VERSION_TEXT").HasMaxLength(255);
                entity.Property(e => e.HardwareId).HasColumnName("HARDWARE_ID").HasMaxLength(255);
                entity.Property(e => e.HasFailoverRecordingText).HasColumnName("HAS_FAILOVER_RECORDING_TEXT").HasMaxLength(255);
                entity.Property(e => e.HasMetadataApplication).HasColumnName("HAS_METADATA_APPLICATION");
                entity.Property(e => e.HasMetadataStreamingText).HasColumnName("HAS_METADATA_STREAMING_TEXT").HasMaxLength(255);
                entity.Property(e => e.HasOnvifText).HasColumnName("HAS_ONVIF_TEXT").HasMaxLength(255);
                entity.Property(e => e.HttpApiVersionText).HasColumnName("HTTP_API_VERSION_TEXT").HasMaxLength(255);
                entity.Property(e => e.ImageMotionDetectionText).HasColumnName("IMAGE_MOTION_DETECTION_TEXT").HasMaxLength(255);
                entity.Property(e => e.ImageSourceMotionDetectionText).HasColumnName("IMAGE_SOURCE_MOTION_DETECTION_TEXT").HasMaxLength(255);
                entity.Property(e => e.MotionText).HasColumnName("MOTION_TEXT").HasMaxLength(255);
                entity.Property(e => e.RecordingDefaultDiskId).HasColumnName("RECORDING_DEFAULT_DISK_ID").HasMaxLength(255);
                entity.Property(e => e.UpnpFriendlyName).HasColumnName("UPNP_FRIENDLY_NAME").HasMaxLength(255);

                entity.HasOne(d => d.Device)
                    .WithOne(p => p.VapixProperty)
                    .HasForeignKey<VapixProperty>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Alarms are indexed by TimeStamp for time-based queries. Title, Description and
            // RuleName may be null.
            modelBuilder.Entity<Alarm>(entity =>
            {
                entity.HasKey(e => e.AlarmId);

                entity.ToTable("ALARM");

                entity.HasIndex(e => e.AlarmId);

                entity.HasIndex(e => e.TimeStamp);

                // With ValueGeneratedNever, EF Core never generates AlarmId, so the caller must
                // set it before saving. Two alarms with the same id collide on the primary key.
                entity.Property(e => e.AlarmId).HasColumnName("ALARM_ID").ValueGeneratedNever();
                entity.Property(e => e.TimeStamp).HasColumnName("TIMESTAMP_COL");
                entity.Property(e => e.TriggerType).HasColumnName("TRIGGER_TYPE");
                entity.Property(e => e.AlarmType).HasColumnName("ALARM_TYPE");
                entity.Property(e => e.Title).HasColumnName("TITLE").HasMaxLength(255).IsRequired(false);
                entity.Property(e => e.Description).HasColumnName("DESCRIPTION").HasMaxLength(255).IsRequired(false);
                entity.Property(e => e.RuleId).HasColumnName("RULE_ID");
                entity.Property(e => e.RuleName).HasColumnName("RULE_NAME").HasMaxLength(255).IsRequired(false);
                entity.Property(e => e.AlarmProcedureId).HasColumnName("ALARM_PROCEDURE_ID");
                entity.Property(e => e.Acknowledged).HasColumnName("ACKNOWLEDGED");
            });

            // Optional device details for an alarm, keyed by the alarm's own id. The MAC address
            // and address are plain columns, not a link to DEVICES, so deleting a device leaves
            // these rows in place.
            modelBuilder.Entity<DeviceAlarm>(entity =>
            {
                entity.HasKey(e => e.AlarmId);
                entity.ToTable("DEVICE_ALARM");

                entity.HasIndex(e => e.AlarmId);

                entity.Property(e => e.AlarmId).HasColumnName("ALARM_ID");
                entity.Property(e => e.MacAddress).HasColumnName("MACADDRESS").HasMaxLength(255);
                entity.Property(e => e.Address).HasColumnName("ADDRESS").HasMaxLength(255);

                // Deleting an Alarm deletes its DeviceAlarm row.
                entity.HasOne(d => d.Alarm)
                    .WithOne(p => p.DeviceAlarm)
                    .HasForeignKey<DeviceAlarm>(d => d.AlarmId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Has the same shape as APP_SETTINGS, kept in its own LOG_APP_SETTINGS table with its
            // own unique DB_KEY index.
            modelBuilder.Entity<LogAppSetting>(entity =>
            {
                entity.HasKey(e => e.SettingId);

                entity.ToTable("LOG_APP_SETTINGS");

                entity.HasIndex(e => e.DbKey).IsUnique();

                entity.HasIndex(e => e.SettingId).IsUnique();

                entity.Property(e => e.SettingId).HasColumnName("SETTING_ID");
                entity.Property(e => e.DbKey).HasColumnName("DB_KEY").HasMaxLength(128);
                entity.Property(e => e.DbValue).HasColumnName("DB_VALUE");
            });

            // Key/value details attached to a log entry. The LOG_ID index serves loading all
            // values of one log, and Value is capped at 255 characters under its default column
            // name.
            modelBuilder.Entity<LogKeyValue>(entity =>
            {
                entity.HasKey(e => e.KeyValueId);
                entity.ToTable("LOG_KEY_VALUE");

                entity.HasIndex(e => e.LogId);

                entity.HasIndex(e => e.KeyValueId).IsUnique();

                entity.Property(e => e.KeyValueId).HasColumnName("KEY_VALUE_ID");
                entity.Property(e => e.LogId).HasColumnName("LOG_ID");
                entity.Property(e => e.Value).HasMaxLength(255);

                // The link is required and cascades, so each value belongs to exactly one
                // LogObject and goes when that log is deleted.
                entity.HasOne(d => d.Log)
                    .WithMany(p => p.LogKeyValues)
                    .HasForeignKey(d => d.LogId)
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Log entries with a type and a timestamp.
            modelBuilder.Entity<LogObject>(entity =>
            {
                entity.HasKey(e => e.LogId);
                entity.ToTable("LOG_OBJECT");

                // The descending index matches newest-first reads of the log. Most recent entries
                // come first in index order.
                entity.HasIndex(e => e.TimeStamp).IsDescending();
                entity.HasIndex(e => e.LogId).IsUnique();

                entity.Property(e => e.LogId).HasColumnName("LOG_ID");
                entity.Property(e => e.LogType).HasColumnName("LOG_TYPE");
                entity.Property(e => e.TimeStamp).HasColumnName("TIME_STAMP");
            });

            // Restore point groups carry a GLOBAL_ID of at most 36 characters, a description, a
            // timestamp and a type.
            modelBuilder.Entity<RestorePointGroup>(entity =>
            {
                entity.ToTable("RESTORE_POINT_GROUP");
                entity.HasKey(x => x.Id);

                entity.Property(x => x.Id).HasColumnName("ID");
                entity.Property(e => e.GlobalId).HasMaxLength(36).HasColumnName("GLOBAL_ID");
                entity.Property(x => x.Description).HasColumnName("DESCRIPTION").HasMaxLength(255);
                entity.Property(x => x.Timestamp).HasColumnName("TIME_STAMP");
                entity.Property(x => x.Type).HasColumnName("TYPE");
            });

            // A device's restore point records the model and firmware version it was taken on.
            // Both columns are required.
            modelBuilder.Entity<RestorePointDevice>(entity =>
            {
                entity.ToTable("RESTORE_POINT_DEVICE");
                entity.HasKey(x => x.Id);

                entity.Property(x => x.Id).HasColumnName("ID");
                entity.Property(x => x.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(x => x.DeviceModel).HasColumnName("DEVICE_MODEL").HasMaxLength(255).IsRequired();
                entity.Property(x => x.FirmwareVersion).HasColumnName("FIRMWARE_VERSION").HasMaxLength(255).IsRequired();

                // A required link with no explicit OnDelete. By EF Core's convention a required
                // relationship cascades, so deleting a Device also deletes its restore points.
                entity.HasOne(d => d.Device)
                    .WithMany(p => p.RestorePoints)
                    .HasForeignKey(d => d.DeviceId)
                    .IsRequired();
            });

            // Per-plugin payloads of a restore point device.
            modelBuilder.Entity<RestorePointData>(entity =>
            {
                entity.ToTable("RESTORE_POINT_DATA");

                // The composite key allows one DATA row per plugin type for each restore point
                // device. Saving a second row with the same pair fails.
                entity.HasKey(x => new
                {
                    x.RestorePointDeviceId,
                    x.PluginType
                });

                entity.Property(x => x.RestorePointDeviceId).HasColumnName("RESTORE_POINT_DEVICE_ID");
                entity.Property(x => x.PluginType).HasColumnName("PLUGIN_TYPE");
                entity.Property(x => x.Data).HasColumnName("DATA");
                

                entity.HasOne(x => x.RestorePointDevice)
                    .WithMany(x => x.RestorePointData)
                    .HasForeignKey(x => x.RestorePointDeviceId)
                    .IsRequired();

            });

            // Model names are unique, required and at most 150 characters. The API-provided id and
            // the lifecycle columns are optional mappings.
            modelBuilder.Entity<DeviceModel>(entity =>
            {
                entity.ToTable("DEVICE_MODEL");

                entity.HasKey(e => e.Id);

                entity.Property(e => e.Id).HasColumnName("ID");

                entity.HasIndex(e => e.Name).IsUnique();

                entity.Property(e => e.Name).HasMaxLength(150).HasColumnName("NAME").IsRequired();

                entity.Property(x => x.ApiProvidedId).HasColumnName("API_PROVIDED_ID");
                entity.Property(x => x.EndOfLife).HasColumnName("END_OF_LIFE");
                entity.Property(x => x.EndOfSupport).HasColumnName("END_OF_SUPPORT");
                entity.Property(x => x.EndOfSoftwareSupport).HasColumnName("END_OF_SOFTWARE_SUPPORT");

                // A one-way self-referencing many-to-many. The first join lambda configures the
                // target side and the second the owning side. For example, if model A lists B in
                // Replacements, the stored row is REPLACED = A.Id and REPLACEMENT = B.Id. There is
                // no inverse navigation, so finding the models that B replaces takes a query on
                // the join table.
                entity.HasMany(e => e.Replacements)
                      .WithMany()
                      .UsingEntity<Dictionary<string, object>>("DEVICE_MODEL_REPLACEMENTS",
                      join => join
                        .HasOne<DeviceModel>()
                        .WithMany()
                        .HasForeignKey("REPLACEMENT"),
                      join => join
                        .HasOne<DeviceModel>()
                        .WithMany()
                        .HasForeignKey("REPLACED"));
            });

            // The thumbprint string is the primary key, so an authority is stored once per
            // thumbprint. The foreign key columns in the two settings tables below use the same
            // 255-character limit.
            modelBuilder.Entity<CertificateAuthority>(entity =>
            {
                entity.HasKey(e => e.Thumbprint);
                entity.ToTable("CERTIFICATE_AUTHORITY");
                entity.Property(e => e.Thumbprint).HasColumnName("THUMBPRINT").HasMaxLength(255);
            });

            // TLS settings hold one optional default signing authority and a set of verification
            // authorities.
            modelBuilder.Entity<TlsSetting>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.ToTable("TLS_SETTING");
                entity.Property(e => e.Id).HasColumnName("ID");
                entity.Property(e => e.IgnoreCertificateValidation).HasColumnName("IGNORE_CERTIFICATE_VALIDATION");
                entity.Property(e => e.CommonNameSyntax).HasColumnName("COMMON_NAME_SYNTAX");
                entity.Property(e => e.ValidDays).HasColumnName("VALID_DAYS");
                entity.Property(e => e.DefaultSigningThumbprintId).HasColumnName("DEFAULT_SIGNING_THUMBPRINT_ID").HasMaxLength(255);
                // SetNull means deleting the referenced CertificateAuthority clears
                // DEFAULT_SIGNING_THUMBPRINT_ID instead of deleting the TLS setting. This requires
                // that column to be nullable.
                entity.HasOne(e => e.DefaultSigningThumbprint)
                    .WithMany()
                    .HasForeignKey(e => e.DefaultSigningThumbprintId)
                    .OnDelete(DeleteBehavior.SetNull);
                // A one-way many-to-many to CertificateAuthority through
                // TLS_SETTING_VERIFICATION_THUMBPRINT. Removing an authority from the collection
                // deletes only the join row.
                entity.HasMany(e => e.VerificationThumbprint)
                    .WithMany()
                    .UsingEntity("TLS_SETTING_VERIFICATION_THUMBPRINT");
            });

            // Has the same authority links as TlsSetting, plus EAPOL version, EAP identity type
            // and an optional custom identity of up to 255 characters.
            modelBuilder.Entity<Dot1XSetting>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.ToTable("DOT1X_SETTING");
                entity.Property(e => e.Id).HasColumnName("ID");
                entity.Property(e => e.EapolVersion).HasColumnName("EAPOL_VERSION");
                entity.Property(e => e.EapIdentityType).HasColumnName("EAP_IDENTITY_TYPE");
                entity.Property(e => e.CustomEapIdentity).HasColumnName("CUSTOM_EAP_IDENTITY").HasMaxLength(255);
                entity.Property(e => e.CommonNameSyntax).HasColumnName("COMMON_NAME_SYNTAX");
                entity.Property(e => e.ValidDays).HasColumnName("VALID_DAYS");
                entity.Property(e => e.DefaultSigningThumbprintId).HasColumnName("DEFAULT_SIGNING_THUMBPRINT_ID").HasMaxLength(255);
                // Deleting the signing authority clears the foreign key here as well, leaving the
                // 802.1X setting in place.
                entity.HasOne(e => e.DefaultSigningThumbprint)
                    .WithMany()
                    .HasForeignKey(e => e.DefaultSigningThumbprintId)
                    .OnDelete(DeleteBehavior.SetNull);
                entity.HasMany(e => e.VerificationThumbprint)
                    .WithMany()
                    .UsingEntity("DOT1X_SETTING_VERIFICATION_THUMBPRINT");
            });

            // One strict-security-mode flag per device, keyed by DEVICE_ID and deleted together
            // with the device.
            modelBuilder.Entity<DeviceStrictSecurityMode>(entity =>
            {
                entity.HasKey(e => e.DeviceId);
                entity.ToTable("DEVICE_STRICT_SECURITY_MODE");
                entity.HasIndex(e => e.DeviceId).IsUnique();
                entity.Property(e => e.DeviceId).HasColumnName("DEVICE_ID");
                entity.Property(e => e.IsEnabled).HasColumnName("IS_ENABLED");
                entity.HasOne(d => d.Device)
                    .WithOne(p => p.DeviceStrictSecurityMode)
                    .HasForeignKey<DeviceStrictSecurityMode>(d => d.DeviceId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // Firmware entries whose FIRMWARE_ID is never generated by the database, so callers
            // must supply it.
            modelBuilder.Entity<Firmware>(entity =>
            {
                entity.HasKey(e => e.FirmwareId);
                entity.ToTable("FIRMWARE");
                entity.Property(e => e.FirmwareId).HasColumnName("FIRMWARE_ID").ValueGeneratedNever();
                entity.Property(e => e.Version).HasColumnName("VERSION").HasMaxLength(255);
                entity.Property(e => e.Track).HasColumnName("TRACK").HasMaxLength(255);
                entity.Property(e => e.Hash).HasColumnName("HASH").HasMaxLength(255);
                // Each firmware owns its hardware-id rows. Deleting a Firmware deletes them, and
                // there is no navigation back from FirmwareHwId.
                entity.HasMany(e => e.HwIds)
                    .WithOne()
                    .HasForeignKey(e => e.FirmwareId)
                    .OnDelete(DeleteBehavior.Cascade);
            });

            // The composite key stops the same hardware id from being listed twice for one
            // firmware. The HW_ID index serves finding the firmware that matches a given hardware
            // id.
            modelBuilder.Entity<FirmwareHwId>(entity =>
            {
                entity.HasKey(e => new { e.FirmwareId, e.HwId });
                entity.ToTable("FIRMWARE_HWID");
                entity.HasIndex(e => e.HwId);
                entity.Property(e => e.FirmwareId).HasColumnName("FIRMWARE_ID");
                entity.Property(e => e.HwId).HasColumnName("HW_ID").HasMaxLength(255);
            });

            // Registers the service's own Identity user and role types in the model next to the
            // tables set up by base.OnModelCreating.
            modelBuilder.Entity<AdmServiceUser>();
            modelBuilder.Entity<AdmServiceRole>();
            // Ties each user-role row to a role and a user through the UserRoles collections on
            // both sides, using RoleId and UserId as the foreign keys.
            modelBuilder.Entity<AdmServiceUserRole>(entity =>
            {
                entity.HasOne(e => e.Role).WithMany(r => r.UserRoles).HasForeignKey(e => e.RoleId);
                entity.HasOne(e => e.User).WithMany(u => u.UserRoles).HasForeignKey(e => e.UserId);
            });
            // Ties each role claim to its role through RoleClaims, using RoleId as the foreign
            // key.
            modelBuilder.Entity<AdmServiceRoleClaim>(entity =>
            {
                entity.HasOne(e => e.Role).WithMany(r => r.RoleClaims).HasForeignKey(e => e.RoleId);
            });

            // PostgreSQL's "timestamp with time zone" takes only UTC DateTimes: there the clock reading is
            // stored as given and read back unmarked, as SQLite keeps it.
            if (Database.ProviderName == "Npgsql.EntityFrameworkCore.PostgreSQL")
            {
                // SpecifyKind changes only the Kind flag, never the ticks. A 14:30 value of any
                // Kind is written as 14:30 marked UTC, and it reads back as 14:30 with Kind
                // Unspecified.
                var clockReading = new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<DateTime, DateTime>(
                    v => DateTime.SpecifyKind(v, DateTimeKind.Utc), v => DateTime.SpecifyKind(v, DateTimeKind.Unspecified));
                // This runs after every entity above and the Identity base configuration, so every
                // DateTime and DateTime? property in the model at this point is covered.
                // Properties added after this loop would not be.
                foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetProperties())
                    .Where(p => p.ClrType == typeof(DateTime) || p.ClrType == typeof(DateTime?)))
                {
                    // For DateTime? properties, EF Core passes nulls through without calling the
                    // converter. Other providers never reach this line and keep their default
                    // DateTime handling.
                    property.SetValueConverter(clockReading);
                }
            }
        }
    }
}
