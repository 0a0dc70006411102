using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class UtilityTests
    {
        private class Tracked : ConfigBase
        {
            private int _value;
            public int Value { get => _value; set { _value = value; OnPropertyChanged(); } }
        }

        [Fact]
        public void ConfigBase_TracksChangesOnlyWhileActive()
        {
            var item = new Tracked();
            item.Value = 1;
            Assert.False(item.UnsavedChanges());

            item.EnableChangeTracker();
            item.InvokePropertyChanged(nameof(Tracked.Value));
            Assert.False(item.UnsavedChanges());

            item.Value = 2;
            Assert.True(item.UnsavedChanges());

            item.ResetChangeTracker();
            Assert.False(item.UnsavedChanges());
        }

        [Fact]
        public void Pair_EqualsAndHashByValue()
        {
            Assert.Equal(new Pair<int, int>(1, 2), new Pair<int, int>(1, 2));
            Assert.Equal(new Pair<int, int>(1, 2).GetHashCode(), new Pair<int, int>(1, 2).GetHashCode());
            Assert.NotEqual(new Pair<int, int>(1, 2), new Pair<int, int>(1, 3));
        }
    }
}
