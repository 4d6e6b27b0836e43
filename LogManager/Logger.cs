/*
 * Writes log messages for a named module to a daily file per process and, when extended logging is
 * enabled in the plugin config, also sends them to an HTTP endpoint and to Sentry. Each public
 * method builds a fresh Serilog logger through GetSerilogLogger, writes one event and disposes
 * that logger. No logger is kept between calls, so the configuration is read again on every call.
 */
using ConfigManager;
using ConfigManager.Helpers;
using Sentry;
using Serilog;
using Serilog.Events;
using System;
using System.Diagnostics;
using System.IO;

namespace LogManager
{
    public class Logger : ILogger
    {
        private const string ProjectPropertyName = "project";
        private const string SourcePropertyName = "source";
        private const string ReleasePropertyName = "release";
        private const string ReleaseTypePropertyName = "release_type";
        private const string ModuleNamePropertyName = "module_name";
        private const string EtiquetteServerPropertyName = "Etiquette.server";

        /// <summary>
        /// Set once per instance and attached as the module_name property and tag when extended
        /// logging is on.
        /// </summary>
        private readonly string ModuleName;
        
        public Logger(string moduleName)
        {
            ModuleName = moduleName;
        }

        public void Info(string message)
        {
            // Disposing the per-call logger flushes and closes its sinks, so the event is handed
            // off before the method returns.
            using(Serilog.Core.Logger logger = GetSerilogLogger())
            {
                logger.Information(message);
            }                                   
        }

        public void Warning(string message)
        {
            using(Serilog.Core.Logger logger = GetSerilogLogger())
            {
                logger.Warning(message);
            }            
        }

        public void Error(string message)
        {
            using(Serilog.Core.Logger logger = GetSerilogLogger())
            {
                logger.Error(message);
            }                        
        }

        public void Error(Exception ex, string message)
        {
            using(Serilog.Core.Logger logger = GetSerilogLogger())
            {
                logger.Error(ex, message);
            }
        }


        private Serilog.Core.Logger GetSerilogLogger()
        {
            // The process name feeds both the log file name and the source property.
            string processName = Process.GetCurrentProcess().ProcessName;

            // The file name is the local date as dd-MM-yyyy, an underscore and the process name,
            // so each process gets one file per day; shared: true lets several writers append to
            // the same file.
            LoggerConfiguration loggerConfiguration = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(PathHelper.ServiceLogsFolderPath, $"{DateTime.Now:dd-MM-yyyy}_{processName}.log"),
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", shared: true);

            // Comparing with true treats a null plugin config the same as a disabled flag, leaving
            // only the file sink.
            if (ConfigStorage.PluginConfig?.IsEnabledExtendedLogging == true)
            {
                try
                {
                    // The enriched properties go to every sink, including the file, but the file's
                    // output template prints only the timestamp, level, message and exception.
                    loggerConfiguration = loggerConfiguration
                        .Enrich.WithProperty(ProjectPropertyName, BuildInfo.ProjectName)
                        .Enrich.WithProperty(SourcePropertyName, processName)
                        .Enrich.WithProperty(ReleasePropertyName, BuildInfo.ReleaseVersion)
                        .Enrich.WithProperty(ReleaseTypePropertyName, BuildInfo.ReleaseType)
                        .Enrich.WithProperty(ModuleNamePropertyName, ModuleName)
                        .Enrich.WithProperty(EtiquetteServerPropertyName, ConfigStorage.EtiquetteConfig?.Server, destructureObjects: false)
                        .WriteTo.Http(
                            requestUri: BuildInfo.ElkUrl,
                            batchPostingLimit: 1000
                        ).WriteTo.Sentry(o =>
                        {
                            o.Dsn = "https://00000000000000000000000000000000@sentry.example/1";
                            o.SendDefaultPii = true;
                            o.StackTraceMode = StackTraceMode.Enhanced;
                            o.Environment = BuildInfo.ReleaseType;
                            o.Release = BuildInfo.ReleaseVersion;
                            // Only events at Error level or above reach Sentry, either as events
                            // or as breadcrumbs.
                            o.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Error;
                            o.MinimumEventLevel = Serilog.Events.LogEventLevel.Error;

                            o.DefaultTags.Add(ProjectPropertyName, BuildInfo.ProjectName);
                            o.DefaultTags.Add(SourcePropertyName, processName);
                            o.DefaultTags.Add(ReleasePropertyName, BuildInfo.ReleaseVersion);
                            o.DefaultTags.Add(ReleaseTypePropertyName, BuildInfo.ReleaseType);
                            o.DefaultTags.Add(ModuleNamePropertyName, ModuleName);
                            o.DefaultTags.Add(EtiquetteServerPropertyName, ConfigStorage.EtiquetteConfig?.Server);
                        });
                }
                catch (UriFormatException)
                {
                    // ignore
                }
                
            }

            // A UriFormatException raised while adding the HTTP or Sentry parts is swallowed, so a
            // logger is still returned with at least the file sink.
            return loggerConfiguration.CreateLogger();
        }        
    }
}
