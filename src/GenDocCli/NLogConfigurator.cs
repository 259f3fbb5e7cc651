/*
 * Builds an NLog configuration in code and installs it globally by assigning
 * LogManager.Configuration, which replaces any configuration loaded earlier. Every logger's
 * messages go to both a file and the console in the same pipe-separated line format. A text
 * setting picks the minimum level.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace GenDocCli
{
    public static class NLogConfigurator
    {
        public static void Configure(string logFile, string logLevel)
        {
            var config = new LoggingConfiguration();

            // The exception part of the layout writes the whole exception text via ToString. When
            // no exception is attached, the line ends with an empty last field.
            var fileTarget = new FileTarget("file")
            {
                FileName = logFile,
                Layout = "${longdate}|${level:uppercase=true}|${message}|${exception:format=tostring}"
            };

            var consoleTarget = new ConsoleTarget("console")
            {
                Layout = "${longdate}|${level:uppercase=true}|${message}|${exception:format=tostring}"
            };

            config.AddTarget(fileTarget);
            config.AddTarget(consoleTarget);

            // Standard: Info
            LogLevel level = LogLevel.Info;

            // The text is upper-cased before it is compared, so "all" and "All" also match. A null
            // logLevel would throw here. Program passes "INFO" when no level is given.
            if (logLevel.ToUpper() == "ALL")
            {
                // Each pass picks the next level from Trace to Error. It adds one rule per target
                // with that level as its minimum, giving five rules on each target.
                for (int i = 0; i < 5; i++)
                {
                    if (i == 0)
                    {
                        level = LogLevel.Trace;
                    }
                    if (i == 1)
                    {
                        level = LogLevel.Debug;
                    } else if (i == 2)
                    {
                        level = LogLevel.Info;
                    } else if (i == 3)
                    {
                        level = LogLevel.Warn;
                    } else if (i == 4)
                    { 
                        level = LogLevel.Error;
                    }
                    config.LoggingRules.Add(new LoggingRule("*", level, fileTarget));
                    config.LoggingRules.Add(new LoggingRule("*", level, consoleTarget));
                }
                LogManager.Configuration = config;

            } else
            {
                    // Any text other than DEBUG, WARN or ERROR falls to the default and gives
                    // Info. For example, "trace" and "info" both end up at Info.
                    switch (logLevel.ToUpper())
                {
                    case "DEBUG":
                        level = LogLevel.Debug;
                        break;
                    case "WARN":
                        level = LogLevel.Warn;
                        break;
                    case "ERROR":
                        level = LogLevel.Error;
                        break;
                    default:
                        level = LogLevel.Info;
                        break;
                }

                config.LoggingRules.Add(new LoggingRule("*", level, fileTarget));
                config.LoggingRules.Add(new LoggingRule("*", level, consoleTarget));

                LogManager.Configuration = config;

            }

        }
    }
}
