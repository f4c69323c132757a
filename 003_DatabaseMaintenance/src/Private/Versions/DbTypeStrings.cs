/*
 * Holds the names used for database type strings, each returned as a fixed literal.
 */
namespace DatabaseMaintenance.Private.Versions
{
    public static class DbTypeStrings
    {
        public static string MainValueObjectBase => "MainValueObjectBase";
        public static string LogValueObjectBase => "LogValueObjectBase";
        public static string RecordingValueObjectBase => "RecordingValueObjectBase";
    }
}
