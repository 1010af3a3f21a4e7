/*
 * Checks that LALoader round-trips values through SaveFile and a new loader, including dotted
 * paths into nested objects, and that a missing key reads as the type's default.
 */
using LAEngine;
using Xunit;

namespace LAGame.Tests
{
    public class SaveFileTests
    {
        [Fact]
        public void SetValueAndSaveFileWriteBackWhatANewLoaderReads()
        {
            string path = TempSave.Make("{\"level\": \"level1\", \"player\": {\"hp\": 30}}");
            var save = new LALoader(path);
            Assert.Equal(30, save.GetValue<int>("player.hp"));

            save.SetValue("level", "level2");
            // A dotted key reaches into a nested object: "player.hp" is hp inside player.
            save.SetValue("player.hp", 12);
            save.SaveFile();

            var again = new LALoader(path);
            Assert.Equal("level2", again.GetValue<string>("level"));
            Assert.Equal(12, again.GetValue<int>("player.hp"));
        }

        [Fact]
        public void MissingKeyGivesDefaultAndChangesNothing()
        {
            string path = TempSave.Make("{\"hp\": 30}");
            var save = new LALoader(path);
            Assert.Equal(0, save.GetValue<int>("armor"));
            Assert.Null(save.GetValue<string>("level"));

            // SetValue on a key the file lacks does not add it: after saving, armor still reads 0
            // and hp is unchanged.
            save.SetValue("armor", 5);
            save.SaveFile();
            var again = new LALoader(path);
            Assert.Equal(0, again.GetValue<int>("armor"));
            Assert.Equal(30, again.GetValue<int>("hp"));
        }
    }
}
