/*
 * Checks that the program's Logger writes through NLog. The constructor points NLog's global
 * configuration at an in-memory target, and the test then reads one logged warning back as text.
 */
using System.Linq;
using ASSIST_Plus.Logging;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace ASSISTPlus.Tests
{
    // NLog's configuration is global: no other test logs while these point it at their target.
    [CollectionDefinition(nameof(LoggingTests), DisableParallelization = true)]
    [Collection(nameof(LoggingTests))]
    public class LoggingTests
    {
        private readonly MemoryTarget _target = new MemoryTarget { Layout = "${level}|${message}" };

        public LoggingTests()
        {
            // xUnit creates a new instance for each test, so each test gets its own empty target,
            // and every level from Trace up reaches it.
            SimpleConfigurator.ConfigureForTargetLogging(_target, NLog.LogLevel.Trace);
        }

        [Fact]
        public void Write_FormatsMessageAtMappedLevel()
        {
            Logger.Write(LogLevel.Warning, LogMessage.CONFIG_NotExisting, formatParameter: "logtest.xml");

            // Single fails if the message was written twice or not at all. The entry must also
            // name the calling method.
            var entry = _target.Logs.Single(l => l.Contains("logtest.xml"));
            Assert.StartsWith("Warn|Angegebene Konfigurationsdatei konnte nicht gelesen werden. (Pfad: 'logtest.xml')", entry);
            Assert.Contains("Methode: " + nameof(Write_FormatsMessageAtMappedLevel), entry);
        }
    }
}
