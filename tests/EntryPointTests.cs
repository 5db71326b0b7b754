/*
 * Tests drive the plug-in's EntryPoint through the terminal's static PluginContext, which
 * HostTerminal fills with a RecordingLog and a fake Operations before anything logs. RecordingLog
 * turns each terminal log call into a "Level message" string and keeps passed exceptions in a
 * separate list, so the assertions can compare exact line sequences. The tests check the order of
 * startup and shutdown lines, a failing restaurant lookup, how IikoSink maps Serilog levels to
 * terminal calls, and the tags a warning carries into the Sentry SDK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

// The tests share Serilog's static Log.Logger, the SDK and the terminal's static PluginContext.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    public class EntryPointTests
    {
        /// <summary>
        /// Static so the nested Operations class and the tag assertion read the same value.
        /// </summary>
        private static readonly Guid TerminalId = Guid.NewGuid();
        private readonly RecordingLog _log = new RecordingLog();

        /// <summary>
        /// Each test calls this first, because EntryPoint and IikoSink write through
        /// PluginContext.Log and a log set by an earlier test would collect the lines instead.
        /// </summary>
        private void HostTerminal(Exception restaurantError = null)
        {
            PluginContext.Log = _log;
            PluginContext.Operations = new Operations(restaurantError);
        }

        [Fact]
        public void StartWritesStartupLinesAndDisposeStopsInOrder()
        {
            HostTerminal();
            var plugin = new EntryPoint();

            // The view session line is expected before the versioned start line, so the view
            // session opens first.
            Assert.Equal(new[] { "Info View session started.", "Info iiko-sailplay 5.2.2 (dev) started." }, _log.Lines);

            plugin.Dispose();

            // Skip(2) drops the two startup lines; shutdown is expected in the reverse of startup
            // order.
            Assert.Equal(new[] { "Integration stopped.", "View session closed.", "Plugin stopped." }.Select(l => "Info " + l),
                _log.Lines.Skip(2));
        }

        [Fact]
        public void UnreadableRestaurantLogsOneErrorAndStillStops()
        {
            var error = new InvalidOperationException("no restaurant");
            HostTerminal(error);

            var plugin = new EntryPoint();
            plugin.Dispose();

            // Only the thrown exception's message is expected at Error level, and the same
            // exception object is passed on to the terminal log.
            Assert.Equal("Error no restaurant", Assert.Single(_log.Lines, l => l.StartsWith("Error")));
            Assert.Same(error, Assert.Single(_log.Exceptions));
            Assert.Equal("Info Plugin stopped.", _log.Lines.Last());
        }

        [Fact]
        public void IikoSinkMapsLevelsAndRendersWithTheFormatProvider()
        {
            HostTerminal();
            var error = new Exception("failed");
            var logger = new LoggerConfiguration().MinimumLevel.Verbose()
                .WriteTo.IikoSink(new CultureInfo("de-DE")).CreateLogger();

            logger.Error(error, "with exception");
            logger.Error("without exception");
            logger.Information("{Value}", 1.5);
            logger.Warning("warning");
            logger.Debug("debug");
            logger.Verbose("verbose");
            logger.Fatal("fatal");

            // Debug, Verbose and Fatal are all expected as Warn, and "1,5" is 1.5 rendered with
            // the German decimal comma from the passed culture.
            Assert.Equal(new[]
            {
                "Error with exception", "Error without exception", "Info 1,5",
                "Warn warning", "Warn debug", "Warn verbose", "Warn fatal"
            }, _log.Lines);
            Assert.Same(error, Assert.Single(_log.Exceptions));
        }

        [Fact]
        public void WarningReachesTheTrackerWithTerminalTagsReleaseAndBreadcrumbs()
        {
            HostTerminal();
            var plugin = new EntryPoint();
            SentryEvent captured = null;
            // Returning null drops the event in the SDK, so nothing is sent while captured still
            // holds it for the asserts.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
            {
                captured = e;
                return null;
            }));

            Log.Warning("warning");
            plugin.Dispose();

            Assert.Equal(TerminalId.ToString(), captured.Tags["TerminalId"]);
            Assert.Equal("Till 1", captured.Tags["TerminalName"]);
            Assert.Equal("Cafe", captured.Tags["RestaurantName"]);
            Assert.Equal("D-01", captured.Tags["DepartmentCode"]);
            Assert.Equal("5.2.2", captured.Release);
            Assert.Contains(captured.Breadcrumbs, b => b.Message == "View session started.");
        }

        private sealed class RecordingLog : ILog
        {
            public List<string> Lines { get; } = new List<string>();
            public List<Exception> Exceptions { get; } = new List<Exception>();

            /// <summary>
            /// Records the exception, then reuses the one-argument overload so the line also lands
            /// in Lines.
            /// </summary>
            public void Error(string message, Exception exception)
            {
                Exceptions.Add(exception);
                Error(message);
            }

            public void Error(string message) => Lines.Add("Error " + message);
            public void Info(string message) => Lines.Add("Info " + message);
            public void Warn(string message) => Lines.Add("Warn " + message);
        }

        private sealed class Operations : IOperationService, ITerminal, IRestaurant
        {
            private readonly Exception _restaurantError;

            public Operations(Exception restaurantError)
            {
                _restaurantError = restaurantError;
            }

            public Guid Id => TerminalId;
            public string Name => "Till 1";
            string IRestaurant.Name => "Cafe";
            public string DepartmentCode => "D-01";

            public ITerminal GetHostTerminal() => this;
            /// <summary>
            /// A non-null error is thrown to act as a restaurant that cannot be read.
            /// </summary>
            public IRestaurant GetHostRestaurant() => _restaurantError == null ? this : throw _restaurantError;
        }
    }
}
