/*
 * Names who started a maintenance run; it is passed on to increase caller counters.
 */
namespace DatabaseMaintenance
{
    public enum MaintenanceCaller
    {
        Unknown,
        AcsSetup,
        StandaloneDatabaseMaintainer,
        AcsAdmin,
        AdmSetup,
        AdmAdmin
    }
}
