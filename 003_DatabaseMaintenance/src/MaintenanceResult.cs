/*
 * Outcomes of a maintenance run; Success is the last member, so default(MaintenanceResult) is
 * DatabaseNotFound.
 */
namespace DatabaseMaintenance
{
    public enum MaintenanceResult
    {
        DatabaseNotFound,
        SetDatabaseAccessModeFailed,
        ValidationFailed,
        CompressionFailed,
        RebuildFailed,
        BackupFolderCreationFailed,
        DatabaseAccessFailed,
        Success
    }
}
