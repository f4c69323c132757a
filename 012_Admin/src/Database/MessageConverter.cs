/*
 * Turns maintenance progress steps and results into display text through two EnumTranslators over
 * the project resources, one per enum, each built with its own prefix string.
 */
using DatabaseMaintenance;

namespace Admin.Database
{
    public static class MessageConverter
    {
        /// <summary>
        /// The parameters go to the translator along with the step, while results are translated
        /// without any.
        /// </summary>
        public static string DatabaseMaintenanceStatusToMessage(MaintenanceProgressStep status, params object[] parameters)
        {
            return ProgressTranslator.Translate(status, parameters);
        }

        public static string MaintenanceResultToMessage(MaintenanceResult result)
        {
            return ResultTranslator.Translate(result);
        }
        
        /// <summary>
        /// Static readonly, so both translators are created once when the class is first used and
        /// then shared by every call.
        /// </summary>
        private static readonly EnumTranslator<Properties.Resources, MaintenanceProgressStep> ProgressTranslator = 
            new EnumTranslator<Properties.Resources, MaintenanceProgressStep>("MaintenanceProgressStep_");
        
        private static readonly EnumTranslator<Properties.Resources, MaintenanceResult> ResultTranslator =
            new EnumTranslator<Properties.Resources, MaintenanceResult>("DatabaseMaintainer_");
    }
}
