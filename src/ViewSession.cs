using Serilog;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// The plug-in's view session: opened once the logger is built, closed before it is flushed.
    /// </summary>
    public static class ViewSession
    {
        public static void Initialize()
        {
            Log.Information("View session started.");
        }

        public static void Shutdown()
        {
            Log.Information("View session closed.");
        }
    }
}
