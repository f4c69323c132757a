namespace DeviceManagerServer.Domain.FirmwareManagement;

/// <summary>
/// Represents the rollback status of the DUT.
/// </summary>
/// <param name="ResetSource">
/// The source of the last reset on the DUT on every power cycle.
/// </param>
/// <param name="RollbackSource">
/// The source of the last rollback on the DUT.
/// </param>
/// <param name="RollbackReason">
/// The reason for the last rollback on the DUT.
/// </param>
public record FirmwareStatus(string ResetSource, string RollbackSource, string RollbackReason);
