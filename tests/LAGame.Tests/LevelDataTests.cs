/*
 * Checks the level data copied next to the test program through the same keys the engine reads.
 * The saved level must exist. Each level needs a picture and a 16 by 27 wall map with a free
 * spawn, and every cell must have a known type, the right kind of tile, an existing exit target
 * and known enemies.
 */
using System;
using System.IO;
using LAEngine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LAGame.Tests
{
    public class LevelDataTests
    {
        // The shipped files, copied next to the program, read through the keys LAEngine.LoadLevel reads.
        [Fact]
        public void ShippedLevelsFillAWholeGridAndNameOnlyShippedLevels()
        {
            // BaseDirectory is the test program's folder, so the test does not depend on the
            // current folder.
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            var levels = new LALoader(Path.Combine(data, "levels", "levels.json"));
            string saved = new LALoader(Path.Combine(data, "userdata.json")).GetValue<string>("level");
            Assert.NotNull(levels.GetValue<JObject>(saved));
            foreach (JProperty level in levels.jObj.Properties())
            {
                string name = level.Name;
                Assert.True(File.Exists(Path.Combine(data, "levels", "LALevels", "png", name + ".png")));
                string[] walls = levels.GetValue<string[]>(name + ".walls");
                // 16 rows of 27 match the 1296 x 768 canvas in 48 px cells.
                Assert.Equal(16, walls.Length);
                Assert.All(walls, row => Assert.Equal(27, row.Length));
                int[] spawn = levels.GetValue<int[]>(name + ".spawn");
                // spawn is [x, y] and the map is indexed row first, so y comes first.
                Assert.Equal('.', walls[spawn[1]][spawn[0]]);
                foreach (LevelCell c in levels.GetValue<LevelCell[]>(name + ".cells"))
                {
                    Assert.Contains(c.type, new[] { "sign", "exit", "battle", "potion", "armor" });
                    // A sign is read from the next cell, so it stands in a wall; the rest are stepped on.
                    Assert.Equal(c.type == "sign" ? '#' : '.', walls[c.y][c.x]);
                    if (c.type == "exit") Assert.NotNull(levels.GetValue<JObject>(c.level));
                    if (c.type == "battle")
                        Assert.All(c.enemies, e => Assert.Contains(e, new[] { "Skeleton", "TreeEnemy", "Golem" }));
                }
            }
        }
    }
}
