/*
 * Lists the progress stages reported through IPartialResult. Version228AndAbove reports
 * CleaningUpForeignKeys before its constraint cleanup and CleanUpForeignKeysCompleted after it.
 */
namespace DatabaseMaintenance
{
    public enum MaintenanceProgressStep
    {
        ValidatingDatabase,
        ValidationCompleted,
        CreatingBackupFile,
        CreateBackupFileCompleted,
        CleaningUpForeignKeys,
        ForeignKeyViolationsFound,
        CleanUpForeignKeysCompleted,
        CompressingDatabase,
        CompressionCompleted,
        RebuildingDatabase,
        RebuildCompleted,
        SettingReadOnly,
        SettingReadWrite,
        AbortingMaintenance,
        RemovingCompressedFile,
        SettingDatabaseOptions,
        InvalidFirmwareEntriesFound
    }
}
