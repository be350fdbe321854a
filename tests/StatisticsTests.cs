/*
 * Checks the match statistics computed from normalized game data: kill and headshot ratios, and
 * the equipment and armor ratios measured against averages that ResetStatisticData starts afresh.
 */
using Xunit;
using CS2_Lights;

namespace CS2_Lights.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void MatchStatisticsFollowTheGameDataAndStartAgainAfterReset()
        {
            Statistics.ResetStatisticData();
            GameDataTests.Normalize(GameDataTests.GameState(kills: 3, deaths: 2, equipValue: 1000, armor: 100));
            Statistics.Execute();

            Statistics.myStatisitcData.StatisticData statistics = Statistics.GetStatisticData();
            // 3 kills over 2 deaths gives 1.5.
            Assert.Equal(1.5f, statistics.KillsPerDead);
            Assert.Equal(0.5f, statistics.HeadShotAvg); // 1 HEADSHOT OF 2 ROUND KILLS
            // A first state after a reset is its own average, so both equipment and armor ratios
            // come out 1.
            Assert.Equal(1, statistics.EquipValueStat);
            Assert.Equal(1, statistics.ArmorValueStat);

            // WITHOUT A RESET THE AVERAGES CARRY THE FIRST STATE
            GameDataTests.Normalize(GameDataTests.GameState(equipValue: 4000, armor: 50));
            // The average still holds 1000 from the first state, so 4000 no longer gives a ratio
            // of 1.
            Statistics.Execute();
            Assert.NotEqual(1, Statistics.GetStatisticData().EquipValueStat);

            Statistics.ResetStatisticData();
            // Executing again on the same state after a reset makes it the only sample, so both
            // ratios return to 1.
            Statistics.Execute();
            Assert.Equal(1, Statistics.GetStatisticData().EquipValueStat);
            Assert.Equal(1, Statistics.GetStatisticData().ArmorValueStat);
        }

        [Fact]
        public void MatchStartWithoutDeathsOrHeadshotsGivesStatistics()
        {
            Statistics.ResetStatisticData();
            // No deaths and no headshots must give numbers, not a division failure.
            GameDataTests.Normalize(GameDataTests.GameState(kills: 2, deaths: 0).Replace("\"round_killhs\": 1", "\"round_killhs\": 0"));
            Statistics.Execute();

            // With 0 deaths the kills themselves (2) are expected as the ratio.
            Assert.Equal(2, Statistics.GetStatisticData().KillsPerDead);
            Assert.Equal(0, Statistics.GetStatisticData().HeadShotAvg);
        }
    }
}
