using System;
using System.Collections.Generic;

namespace Plugin.SailPlayPlugin
{
    public static class Plugin
    {
        /// <summary>
        /// Starts the integration; its subscriptions go into <paramref name="subscriptions"/>,
        /// which EntryPoint disposes.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            PluginContext.Logger.Information("{ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l}) started.",
                projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            PluginContext.Logger.Information("Integration stopped.");
        }
    }
}
