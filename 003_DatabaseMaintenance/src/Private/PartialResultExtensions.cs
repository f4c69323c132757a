/*
 * Lets a progress step plus optional output values be reported without building
 * MaintenanceProgress by hand.
 */
using Axis.Core.Threading;

namespace DatabaseMaintenance.Private
{
    internal static class PartialResultExtensions
    {
        public static void Report(this IPartialResult<MaintenanceProgress> progress, MaintenanceProgressStep progressStep, params object[] output)
        {
            progress.Report(new MaintenanceProgress(progressStep, output));
        }
    }
}
