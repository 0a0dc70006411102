using System;
using System.Linq;
using System.Reflection;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Properties;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void Resources_EveryDesignerKeyHasText()
        {
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(null)))
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(missing);
            Assert.Equal("Saving program P1 to the pipette...", Resources.Download_SavingProgramToPipette.Replace("{0}", "P1"));
        }

        [Fact]
        public void Resources_EveryConnectionStateHasStatusText()
        {
            // ConnectionStateToStringConverter builds "Download_Status_" plus the state name.
            var missing = Enum.GetNames(typeof(ConnectionState))
                .Where(n => Resources.ResourceManager.GetString("Download_Status_" + n) == null)
                .ToList();

            Assert.Empty(missing);
        }
    }
}
