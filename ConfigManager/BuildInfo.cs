/*
 * Compile-time build constants: release version and type, project and source names, and addresses
 * for Sentry error reporting and log collection.
 */
namespace ConfigManager
{
    public static class BuildInfo
    {
        public const string SentryDsn = "SENTRY_DSN_PLACEHOLDER";
        public const string ElkUrl = "https://logs.example";
        public const string ReleaseVersion = "1.1.0.472147652";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-etiquette";
        public const string SourceName = "updater";
    }
}
