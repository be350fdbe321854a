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
            GameDataTests.Normalize(GameDataTests.GameState(kills: 4, deaths: 2, equipValue: 1000, armor: 100));
            Statistics.Execute();

            Statistics.myStatisitcData.StatisticData statistics = Statistics.GetStatisticData();
            Assert.Equal(2, statistics.KillsPerDead);
            Assert.Equal(2, statistics.HeadShotAvg);
            Assert.Equal(1, statistics.EquipValueStat);
            Assert.Equal(1, statistics.ArmorValueStat);

            // WITHOUT A RESET THE AVERAGES CARRY THE FIRST STATE
            GameDataTests.Normalize(GameDataTests.GameState(equipValue: 4000, armor: 50));
            Statistics.Execute();
            Assert.NotEqual(1, Statistics.GetStatisticData().EquipValueStat);

            Statistics.ResetStatisticData();
            Statistics.Execute();
            Assert.Equal(1, Statistics.GetStatisticData().EquipValueStat);
            Assert.Equal(1, Statistics.GetStatisticData().ArmorValueStat);
        }
    }
}
