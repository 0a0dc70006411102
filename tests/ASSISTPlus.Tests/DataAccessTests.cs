using System;
using System.IO;
using ASSIST_Plus.Data;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class DataAccessTests : IDisposable
    {
        public class Sample
        {
            public string Name { get; set; }
            public int Volume { get; set; }
        }

        public class SampleConfig : ConfigBase
        {
            public string DocLocation { get; set; }
        }

        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose() => File.Delete(_file);

        [Fact]
        public void WriteXml_ReadXml_RoundTrip()
        {
            Assert.True(DataAccess.WriteXml(new Sample { Name = "Plate 96", Volume = 200 }, _file));

            Assert.True(DataAccess.ReadXml(_file, out Sample read));
            Assert.Equal("Plate 96", read.Name);
            Assert.Equal(200, read.Volume);
        }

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
            if (content != null)
                File.WriteAllText(_file, content);

            Assert.False(FileHelper.ReadConfig(_file, out SampleConfig config));
            Assert.Null(config);
        }
    }
}
