/*
 * Hosts the plugin inside the front-office application. The constructor builds a global Serilog
 * logger that writes to an HTTP endpoint, Sentry and the host log, then initializes the plugin
 * context and view session and passes the subscription stack to the plugin's Run. Dispose undoes
 * this in reverse: it stops the plugin, disposes the subscriptions, shuts down the view session
 * and flushes the logger. A startup failure is only written to the host log, so the host keeps
 * running with whatever part of the plugin had started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog.Events;
using Sentry;
using Sentry.Serilog;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Sinks.Http;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// Точка входа, фасад плагина, в контексте которого работает плагин.
        /// Контекстом является РМС. Таким образом, плагин запускается в нём (приложении РМС).
        /// Отписка от событий плагина происходит при штатном закрытии РМС.
        /// Если закрытие было не штатным, то необходимо отписаться от событий в методе Dispose().
        /// Пример подписки на событие закрытия смены:
        /// PluginContext.Notifications.ShiftClosing.Subscribe(ClassMethodWithOneParameter);
        /// Где ClassMethodWithOneParameter:
        /// private void ClassMethodWithOneParameter(ShiftClosingNotification shiftClosingNotification)
        /// {
        ///        Привет из метода ClassMethodWithOneParameter!
        /// }
        /// Так же необходимо прописать сохранение подписки в Stack<IDisposable> subscriptions.
        /// Если не сохранить подписку, то она будет вызываться при каждом закрытии смены.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            // Created before the try block so that Dispose always has a stack to drain, even when
            // startup throws partway.
            subscriptions = new Stack<IDisposable>();

            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                // The stack is handed over so that whatever the plugin registers is disposed later
                // by Dispose.
                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch(Exception ex)
            {
                // Uses the host log rather than Serilog, because the failure may have happened
                // before the Serilog logger existed.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlayPlugin.PluginContext.Initialize();
        }
        
        private static void InitializeLogger()
        {
            // Replaces the static Log.Logger, so every later Serilog call in the process goes
            // through these three sinks.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl, null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and higher events become breadcrumbs, and up to the last 100 of
                    // them are attached to the next event that is sent.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    // Only Warning and higher events are sent to Sentry as events.
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    // DefaultTags.Add throws on a duplicate key, so the eight tag names here and
                    // in AddIikoTags must stay distinct.
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Tags every Sentry event with the host terminal's id and name and the restaurant's name
        /// and department code, read once when the logger is configured.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                // The plugin is stopped before its subscriptions are disposed.
                // InvalidComObjectException is ignored without logging, while any other error is
                // logged and shutdown continues.
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            { }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
            
            // Disposes subscriptions in last-registered-first order. Each one is popped before
            // Dispose is called, so a subscription that throws is not retried and the loop always
            // ends.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                { }    
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Comes after the other shutdown steps so that errors they log through Serilog are
            // still flushed. After this point only the host log remains usable.
            Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
                        
        }
    }
}
