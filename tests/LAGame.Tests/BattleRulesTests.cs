/*
 * Checks that BattlePlayer takes max hp, hp and armor from the save file, and checks its damage
 * and healing rules and BattleEntity's action points. Each player is built from its own save in a
 * new temporary folder.
 */
using System.IO;
using LAEngine;
using Xunit;

namespace LAGame.Tests
{
    public class BattleRulesTests
    {
        // BattlePlayer reads data/userdata.json from the current folder, as the game does.
        static BattlePlayer MakePlayer(int max_hp, int hp, int armor)
        {
            // TempSave gives .../random/data/userdata.json. Taking the folder twice gives
            // .../random, where the relative data/userdata.json resolves.
            string path = TempSave.Make("{\"max_hp\": " + max_hp + ", \"hp\": " + hp + ", \"armor\": " + armor + "}");
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetDirectoryName(path)));
                // The constructor runs before finally restores the folder, so it reads the
                // temporary save.
                return new BattlePlayer();
            }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        [Fact]
        public void BattlePlayerTakesItsStatsFromTheSaveFile()
        {
            BattlePlayer p = MakePlayer(40, 25, 3);
            Assert.Equal(40, p.GetMaxHP);
            Assert.Equal(25, p.GetHP);
            Assert.Equal(3, p.SetGetArmor);
        }

        [Fact]
        public void DamageSubtractsArmorDealsAtLeastOneAndStopsAtZero()
        {
            BattlePlayer p = MakePlayer(20, 20, 3);
            // Armor is subtracted first: 5 - 3 = 2, so 20 becomes 18.
            p.Damage(5);
            Assert.Equal(18, p.GetHP);
            // 2 - 3 is below one, so the minimum of one is dealt: 18 becomes 17.
            p.Damage(2);
            Assert.Equal(17, p.GetHP);
            // 100 - 3 = 97 exceeds 17, and hp stops at 0.
            p.Damage(100);
            Assert.Equal(0, p.GetHP);
        }

        [Fact]
        public void AddHPStopsAtMaxHP()
        {
            BattlePlayer p = MakePlayer(20, 15, 0);
            // 15 + 3 = 18; then 18 + 10 = 28 is capped at max hp 20.
            p.AddHP(3);
            Assert.Equal(18, p.GetHP);
            p.AddHP(10);
            Assert.Equal(20, p.GetHP);
        }

        [Fact]
        public void AgilityAddsUpToATurnAtTenAndTheSurplusCarriesOver()
        {
            var e = new BattleEntity { agility = 3 };
            Assert.False(e.AddAction());
            Assert.False(e.AddAction());
            Assert.False(e.AddAction());
            // With agility 3, points go 3, 6, 9, 12; the fourth call reaches ten, gives a turn,
            // and 12 - 10 leaves 2.
            Assert.True(e.AddAction());
            Assert.Equal(2, e.actionPoint);
            // A dead entity gains nothing.
            e.isDeath = true;
            Assert.False(e.AddAction());
            Assert.Equal(2, e.actionPoint);
        }
    }
}
