namespace AcmConfig
{
    public static class Build
    {
#if DEBUG
		public static readonly bool IsDebug = true;
#else
		public static readonly bool IsDebug;
#endif
    }
}
