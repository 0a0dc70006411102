/*
 * Checks library logic that runs without WPF. LabwareBase.LoadItem must upgrade a version-0
 * labware file and refuse a version-2 one. FillingStateList must recompute running end volumes
 * after inserts in the middle, and UserConfig must cap and reorder its recent-files list. Each
 * shape's height helper must undo its volume helper to within one unit of rounding. A last test
 * looks for a jump in the 25 ml V-shape reservoir's height where its segments meet.
 */
using System;
using System.IO;
using ASSIST_Plus.Library.Config;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Library.FillingState;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Reservoir;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// A labware file without drawing members, so it loads without WPF.
        /// </summary>
        public class Component : ILabwareComponent
        {
            public uint ConfigVersion { get; set; }
            public string UniqueName => Name;
            public string Name { get; set; }
            public string Description { get; set; }
            public bool IsFavorite { get; set; }
            public bool IsIxveren { get; set; }
            public string NameOriginally => Name;
            /// <summary>
            /// Returns this same instance, not a copy. The cast goes through object because C# will
            /// not cast Component straight to the type parameter I.
            /// </summary>
            public I Clone<I>() where I : class, ILabwareComponent => (I)(object)this;
        }

        [Fact]
        public void LabwareBase_LoadItem_MigratesOlderFilesAndRejectsNewerOnes()
        {
            // GetTempFileName creates the file, and the finally block removes it even when an
            // assertion throws.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<Component><ConfigVersion>0</ConfigVersion><Name>Old</Name></Component>");
                Assert.True(LabwareBase.LoadItem(path, out Component migrated));
                // The expected result is that a version-0 file loads and comes back stamped with
                // version 1.
                Assert.Equal(1u, migrated.ConfigVersion);

                File.WriteAllText(path, "<Component><ConfigVersion>2</ConfigVersion><Name>New</Name></Component>");
                // A file with a higher version than the loader knows must be refused rather than
                // read.
                Assert.False(LabwareBase.LoadItem(path, out Component _));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FillingStateList_InsertInTheMiddle_LaterStatesStartFromTheNewOne()
        {
            var list = new FillingStateList();
            var first = new FillingState(Guid.NewGuid(), 500);
            var last = new FillingState(Guid.NewGuid(), 200);
            list.Add(first);
            list.Add(last);

            list.AddAfter(new FillingState(Guid.NewGuid(), 100), first);
            // EndVolume is the running total up to and including a state: 500 + 100 inserted after
            // first + 200 = 800.
            Assert.Equal(800, last.EndVolume);

            list.AddBefore(new FillingState(Guid.NewGuid(), 50), last);
            // Inserting 50 just ahead of last adds it to the total too: 500 + 100 + 50 + 200 =
            // 850.
            Assert.Equal(850, last.EndVolume);
        }

        [Fact]
        public void UserConfig_AddConfigToRecent_MovesReopenedFileFirstAndKeepsTheNewestTen()
        {
            var userConfig = new UserConfig();
            // The bound includes MAX_RECENTFILES, so this adds one file more than the cap, p0
            // through pMAX. The oldest, p0, is expected to be dropped.
            for (int i = 0; i <= UserConfig.MAX_RECENTFILES; i++)
                userConfig.AddConfigToRecent(new ConfigFileItem($"p{i}.iaa"));

            Assert.Equal(UserConfig.MAX_RECENTFILES, userConfig.RecentFiles.Count);
            Assert.DoesNotContain(new ConfigFileItem("p0.iaa"), userConfig.RecentFiles);

            // Re-adding a path that is already listed must move it to the front without adding a
            // duplicate, so the count stays at the cap.
            userConfig.AddConfigToRecent(new ConfigFileItem("p5.iaa"));
            Assert.Equal("p5.iaa", userConfig.RecentFiles[0].FullPath);
            Assert.Equal(UserConfig.MAX_RECENTFILES, userConfig.RecentFiles.Count);
        }

        // Sizes in 0.01 mm, volumes in 0.01 µL: a 6.4 mm well, a 3 mm bottom part, an 8 mm square
        // well and a 70 mm long block reservoir well.
        [Theory]
        [InlineData("Cylinder", 100)]
        [InlineData("Sphere", 150)]
        [InlineData("Sphere", 1000)]
        [InlineData("Cone", 150)]
        [InlineData("Cone", 1000)]
        [InlineData("Cube", 1000)]
        [InlineData("Block", 1000)]
        [InlineData("CubeCircle", 200)]
        [InlineData("CubeCircle", 1000)]
        [InlineData("CubeV", 150)]
        [InlineData("CubeV", 1000)]
        [InlineData("V_Shape_10", 300)]
        [InlineData("V_Shape_10", 600)]
        [InlineData("V_Shape_10", 1100)]
        [InlineData("V_Shape_25", 300)]
        [InlineData("V_Shape_25", 1000)]
        [InlineData("V_Shape_25", 1200)]
        [InlineData("V_Shape_100", 300)]
        [InlineData("V_Shape_100", 1000)]
        [InlineData("V_Shape_100", 2000)]
        public void FillingStateHeightHelper_InvertsVolumeHelper(string shape, int height)
        {
            // Each case pairs a volume function with the height function meant to invert it, using
            // the same well dimensions.
            Func<int, int> volumeOf;
            Func<int, int> heightOf;
            switch (shape)
            {
                case "Cylinder":
                    volumeOf = h => FillingStateVolumeHelper.CalculateCylindricSquareVolume(640, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCylindricSquareFillingHeight(640, v);
                    break;
                case "Sphere":
                    volumeOf = h => FillingStateVolumeHelper.CalculateCylindricSphereVolume(640, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCylindricSphereFillingHeight(640, v);
                    break;
                case "Cone":
                    // In the cone and V cases, 150 lies inside the 300 bottom part and the larger
                    // heights lie above it, so both pieces of each formula are tried.
                    volumeOf = h => FillingStateVolumeHelper.CalculateCylindricConeFillingVolume(640, 300, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCylindricConeFillingHeight(640, 300, v);
                    break;
                case "Cube":
                    volumeOf = h => FillingStateVolumeHelper.CalculateCubeVolume(800, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCubeFillingHeight(800, v);
                    break;
                case "Block":
                    volumeOf = h => FillingStateVolumeHelper.CalculateCubeVolume(800, 7000, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCubeFillingHeight(800, 7000, v);
                    break;
                case "CubeCircle":
                    volumeOf = h => FillingStateVolumeHelper.CalculateCubeCircleVolume(800, h);
                    heightOf = v => FillingStateHeightHelper.CalculateCubeCircleFillingHeight(800, v);
                    break;
                case "CubeV":
                    // The volume helper takes the height before the 300 bottom part, while the
                    // height helper takes 300 before the volume. Keep the two argument orders
                    // apart.
                    volumeOf = h => FillingStateVolumeHelper.CalculateCubeVSharpVolume(800, h, 300);
                    heightOf = v => FillingStateHeightHelper.CalculateCubeVSharpFillingHeight(800, 300, v);
                    break;
                default:
                    // Any other shape string must match a ReservoirType member name exactly;
                    // otherwise Enum.Parse throws ArgumentException and the case fails.
                    var type = (ReservoirType)Enum.Parse(typeof(ReservoirType), shape);
                    volumeOf = h => FillingStateVolumeHelper.CalculateIxverenReservoirFillingVolume(type, h);
                    heightOf = v => FillingStateHeightHelper.CalculateIxverenReservoirFillingHeight(type, v);
                    break;
            }

            int volume = volumeOf(height);

            // A zero volume would mean the height fell outside the filled region, so the inversion
            // would prove nothing.
            Assert.True(volume > 0);
            // Both helpers work in integers, so one unit (0.01 mm) of rounding either way is
            // allowed. For example, a height of 300 may come back as 299 to 301.
            Assert.InRange(heightOf(volume), height - 1, height + 1);
        }

        // The 25 ml V-shape reservoir's height runs on where its segments meet, at 1.7 ml and
        // 11.3 ml (volumes in 0.01 µL, heights in 0.01 mm).
        [Fact]
        public void FillingStateHeightHelper_VShape25HeightIsContinuousAtSegmentBorders()
        {
            foreach (int border in new[] { 170000, 1130000 })
            {
                // Compares the height one 0.01 µL unit below each border with the height at the
                // border.
                int below = FillingStateHeightHelper.CalculateIxverenReservoirFillingHeight(ReservoirType.V_Shape_25, border - 1);
                int at = FillingStateHeightHelper.CalculateIxverenReservoirFillingHeight(ReservoirType.V_Shape_25, border);
                // The height must not drop and may rise by at most 10 units (0.1 mm). A mismatch
                // between the segment formulas would show up as a negative difference or a larger
                // jump.
                Assert.InRange(at - below, 0, 10);
            }
        }
    }
}
