/*
 * Checks that FileHelper writes a config to XML and reads it back, and that reading a truncated or
 * absent file gives false and a null config. Each test gets a fresh temporary path, which Dispose
 * deletes afterwards.
 */
using System;
using System.IO;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class DataAccessTests : IDisposable
    {
        public class SampleConfig : ConfigBase
        {
            public string DocLocation { get; set; }
        }

        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        /// <summary>
        /// xUnit disposes the class after each test. File.Delete does not throw when the file was
        /// never written, as in the null case.
        /// </summary>
        public void Dispose() => File.Delete(_file);

        [Fact]
        public void FileHelper_ReadsConfigWrittenByWriteConfig()
        {
            Assert.True(FileHelper.WriteConfig(new SampleConfig { DocLocation = "Docs" }, _file));

            Assert.True(FileHelper.ReadConfig(_file, out SampleConfig config));
            Assert.Equal("Docs", config.DocLocation);
        }

        [Theory]
        [InlineData("<SampleConfig><DocLocation>")]
        [InlineData(null)]
        public void FileHelper_InvalidOrMissingFile_FalseAndNull(string content)
        {
            // A null leaves the file absent; the other case writes an unclosed element, which is
            // not valid XML.
            if (content != null)
                File.WriteAllText(_file, content);

            Assert.False(FileHelper.ReadConfig(_file, out SampleConfig config));
            Assert.Null(config);
        }
    }
}
