/*
 * Compile-time constants shared by the plugin: the licence module id for the entry point
 * attribute, the log endpoints, and the project, source and release values attached to log events
 * and Sentry tags.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://00000000000000000000000000000000@sentry.example/0";
        public const string ElkUrl = "https://elk.example";
        public const string ReleaseVersion = "5.2.2";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
