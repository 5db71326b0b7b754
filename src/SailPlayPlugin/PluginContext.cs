using Serilog;
using Serilog.Core;

namespace Plugin.SailPlayPlugin
{
    public static class PluginContext
    {
        /// <summary>
        /// The logger the integration writes through; it writes nowhere until Initialize, since
        /// startup can fail before the Serilog logger exists.
        /// </summary>
        public static ILogger Logger { get; private set; } = Serilog.Core.Logger.None;

        public static void Initialize()
        {
            Logger = Log.ForContext(Constants.SourceContextPropertyName, Consts.PluginName);
        }
    }
}
