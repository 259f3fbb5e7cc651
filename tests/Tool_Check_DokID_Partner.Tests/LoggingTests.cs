/*
 * Checks that NLogConfigurator.Configure sends output to the given file in a
 * timestamp|LEVEL|message| layout and filters by the level string.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GenDocCli;
using NLog;
using Xunit;

// NLog's configuration and Settings.Default are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tool_Check_DokID_Partner.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Each call gets its own temp file and reconfigures NLog globally.
        /// </summary>
        static string LogWith(string level, Action<Logger> write)
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "tool.log");
            NLogConfigurator.Configure(file, level);
            write(LogManager.GetLogger("test"));
            LogManager.Flush();
            return File.ReadAllText(file);
        }

        [Fact]
        public void WarnWritesWarningsInTheLayoutAndDropsInfo()
        {
            string text = LogWith("WARN", logger => { logger.Info("info"); logger.Warn("warn"); });

            // Exactly one line with a four-digit fraction of seconds; the info call leaves no
            // trace.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{4}\|WARN\|warn\|\r?\n$", text);
        }

        [Fact]
        public void AllAndUnlistedLevels()
        {
            string all = LogWith("ALL", logger => logger.Trace("trace"));
            // ALL passes trace messages, written exactly once.
            Assert.Single(Regex.Matches(all, @"\|TRACE\|trace\|"));

            // Configured with TRACE, debug is still dropped while info is written.
            string unlisted = LogWith("TRACE", logger => { logger.Debug("debug"); logger.Info("info"); });
            Assert.DoesNotContain("debug", unlisted);
            Assert.Contains("|INFO|info|", unlisted);
        }
    }
}
