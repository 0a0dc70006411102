using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Properties;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class ResourcesTests
    {
        // The program's ResourceManager reads the assembly's attributes, one of which (ThemeInfo) needs WPF,
        // which Mono lacks: the embedded resources are read directly under the name the program looks up.
        private static ResourceSet Texts() =>
            new ResourceSet(typeof(Resources).Assembly.GetManifestResourceStream("ASSIST_Plus.Properties.Resources.resources"));

        [Fact]
        public void Resources_EveryDesignerKeyHasText()
        {
            var texts = Texts();
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty(texts.GetString(p.Name)))
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(missing);
        }

        [Fact]
        public void Resources_EveryConnectionStateHasStatusText()
        {
            // ConnectionStateToStringConverter builds "Download_Status_" plus the state name.
            var texts = Texts();
            var missing = Enum.GetNames(typeof(ConnectionState))
                .Where(n => texts.GetString("Download_Status_" + n) == null)
                .ToList();

            Assert.Empty(missing);
        }
    }
}
