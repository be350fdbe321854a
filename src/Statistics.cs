/*
 * Computes running player statistics from the data ExtractAndStoreGameData holds. Execute runs
 * every Compute method in a fixed order, and each one reads the current normalized bytes or the
 * raw sample, so a parsed sample with player, state and match_stats is needed or it throws. Sums
 * and counts live in nested static classes and persist across calls until ResetStatisticData.
 * Results go into one StatisticData instance that GetStatisticData returns. Ammo, equipment and
 * armor figures are averages over every Execute call, while the others are recomputed from the
 * latest sample alone.
 */
namespace CS2_Lights
{
    class Statistics
    {
       public class myStatisitcData
        {
            /// <summary>
            /// One shared instance: GetStatisticData hands out this same reference, so a caller
            /// holding it sees later updates.
            /// </summary>
            public static StatisticData allStatisticData { get; set; } = new StatisticData();

            public static class AvrageAmoCipLoadData
            {
                public static int AmoCipLoadSum { get; set; } = 0;
                public static int AmoCipLoadCnt { get; set; } = 0;
            }

            public static class KillsPerDeadData
            {
                public static int KillsSum { get; set; } = 0;
                public static int DeadSum { get; set; } = 0;
            }

            public static class EquipValueData
            {
                public static float EquipValueAvg { get; set; } = 0;
                public static int EquipValueSum { get; set; } = 0;
                public static int EquipValueCnt { get; set; } = 0;
                public static int EquipValueCurrent { get; set; } = 0;
            }

            public static class ArmorValueData
            {
                public static float ArmorValueAvg { get; set; } = 0;
                public static int ArmorValueSum { get; set; } = 0;
                public static int ArmorValueCnt { get; set; } = 0;
                public static int ArmorValueCurrent { get; set; } = 0;
            }

            public static class AccuracyData
            {
                public static int ShotSum { get; set; } = 0;
                public static int KillSum { get; set; } = 0;
            }

            public static class HeadSotData
            {
                public static int HeadShotSum { get; set; } = 0;
                public static int KillSum { get; set; } = 0;
            }

            public static class NadesData
            {
                public static float NadesValueAvg { get; set; } = 0;
                public static int NadesValueSum { get; set; } = 0;
                public static int NadesValueCnt { get; set; } = 0;
                public static int NadesValueCurrent { get; set; } = 0;
            }

            public class StatisticData
            {
                public float AvrageAmoCipLoad { get; set; }
                public float KillsPerDead { get; set; }
                public float EquipValueStat { get; set; }
                public float ArmorValueStat { get; set; }
                public float Accuracy { get; set; }
                public float HeadShotAvg { get; set; }
                public float NadesValueStat { get; set; }
            }
        }

        /// <summary>
        /// Restarts the averages from the next Execute call. Published results in allStatisticData
        /// and the Current values stay until they are computed again.
        /// </summary>
        public static void ResetStatisticData()
        {
            myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadSum = 0;
            myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadCnt = 0;

            myStatisitcData.KillsPerDeadData.DeadSum = 0;
            myStatisitcData.KillsPerDeadData.KillsSum = 0;

            myStatisitcData.EquipValueData.EquipValueAvg = 0;
            myStatisitcData.EquipValueData.EquipValueCnt = 0;
            myStatisitcData.EquipValueData.EquipValueSum = 0;

            myStatisitcData.ArmorValueData.ArmorValueAvg = 0;
            myStatisitcData.ArmorValueData.ArmorValueCnt = 0;
            myStatisitcData.ArmorValueData.ArmorValueSum = 0;

            myStatisitcData.AccuracyData.KillSum = 0;
            myStatisitcData.AccuracyData.ShotSum = 0;

            myStatisitcData.HeadSotData.HeadShotSum = 0;
            myStatisitcData.AccuracyData.KillSum = 0;

            myStatisitcData.NadesData.NadesValueAvg = 0;
            myStatisitcData.NadesData.NadesValueCnt = 0;
            myStatisitcData.NadesData.NadesValueSum = 0;
        }        

        public static myStatisitcData.StatisticData GetStatisticData()
        {
            return myStatisitcData.allStatisticData;
        }

        /// <summary>
        /// Each call adds one sample to every running average, so an average counts calls equally
        /// rather than rounds or kills.
        /// </summary>
        public static void Execute()
        {
            ComputeAvrageAmoCipLoadData();
            ComputeKillsPerDeadData();
            ComputeEquipValueData();
            ComputeArmorValueData();
            ComputeAccuracyData();
            ComputeHeadSotData();
            ComputeNadesData();
       }

        static void ComputeAvrageAmoCipLoadData()
        {
            /*AvrageAmoCipLoad = SUM[AmmoLevel] / CNT[AmmoLevel]*/
            myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadSum += ExtractAndStoreGameData.myNormalizedInputData.AmmoLevel;
            myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadCnt ++;
            // Integer division happens before the float store: a sum of 250 over 3 samples gives
            // 83, not 83.33. The count is raised first, so the first call never divides by zero.
            myStatisitcData.allStatisticData.AvrageAmoCipLoad = myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadSum / myStatisitcData.AvrageAmoCipLoadData.AmoCipLoadCnt;
        }

        static void ComputeKillsPerDeadData()
        {
            /*KillsPerDead = kills / deaths*/
            myStatisitcData.KillsPerDeadData.KillsSum = ExtractAndStoreGameData.cs2RawInputVar.player.match_stats.kills;
            myStatisitcData.KillsPerDeadData.DeadSum = ExtractAndStoreGameData.cs2RawInputVar.player.match_stats.deaths;
            // Uses the match totals directly rather than accumulating them. Deaths are clamped to
            // at least 1, so 5 kills with 0 deaths give 5.0, and 5 kills with 2 deaths give 2.5.
            myStatisitcData.allStatisticData.KillsPerDead = (float)myStatisitcData.KillsPerDeadData.KillsSum / System.Math.Max(1, myStatisitcData.KillsPerDeadData.DeadSum); //no death yet -> kills
        }

        static void ComputeEquipValueData()
        {
            myStatisitcData.EquipValueData.EquipValueCurrent = ExtractAndStoreGameData.cs2RawInputVar.player.state.equip_value;
            myStatisitcData.EquipValueData.EquipValueSum = myStatisitcData.EquipValueData.EquipValueSum + myStatisitcData.EquipValueData.EquipValueCurrent;
            myStatisitcData.EquipValueData.EquipValueCnt++;
            // The int division truncates before the float store: values 1000 and 1501 give 2501 /
            // 2 = 1250.
            myStatisitcData.EquipValueData.EquipValueAvg = myStatisitcData.EquipValueData.EquipValueSum / myStatisitcData.EquipValueData.EquipValueCnt;

            // Average over current value: an average of 1250 with a current value of 1500 gives
            // about 0.83, and the result is above 1 when the current loadout is worth less than
            // the average.
            myStatisitcData.allStatisticData.EquipValueStat = myStatisitcData.EquipValueData.EquipValueAvg / myStatisitcData.EquipValueData.EquipValueCurrent;
        }

        static void ComputeArmorValueData()
        {
            // Same scheme as equipment value, applied to the normalized ArmorLevel byte.
            myStatisitcData.ArmorValueData.ArmorValueCurrent = ExtractAndStoreGameData.myNormalizedInputData.ArmorLevel;
            myStatisitcData.ArmorValueData.ArmorValueSum = myStatisitcData.ArmorValueData.ArmorValueSum + myStatisitcData.ArmorValueData.ArmorValueCurrent;
            myStatisitcData.ArmorValueData.ArmorValueCnt++;
            myStatisitcData.ArmorValueData.ArmorValueAvg = myStatisitcData.ArmorValueData.ArmorValueSum / myStatisitcData.ArmorValueData.ArmorValueCnt ;

            myStatisitcData.allStatisticData.ArmorValueStat = myStatisitcData.ArmorValueData.ArmorValueAvg / myStatisitcData.ArmorValueData.ArmorValueCurrent;
        }


        static void ComputeAccuracyData()
        {
            myStatisitcData.AccuracyData.KillSum = ExtractAndStoreGameData.cs2RawInputVar.player.match_stats.kills;
            myStatisitcData.AccuracyData.ShotSum = 1;

            myStatisitcData.allStatisticData.Accuracy = myStatisitcData.AccuracyData.KillSum / myStatisitcData.AccuracyData.ShotSum;
        }

        static void ComputeHeadSotData()
        {
            // Per-round kills from player.state, not the match totals used for kills per death.
            myStatisitcData.HeadSotData.KillSum = ExtractAndStoreGameData.cs2RawInputVar.player.state.round_kills;
            myStatisitcData.HeadSotData.HeadShotSum =ExtractAndStoreGameData.cs2RawInputVar.player.state.round_killhs;

            // Zero kills gives 0 instead of dividing; 3 kills with 2 headshots give about 0.67.
            myStatisitcData.allStatisticData.HeadShotAvg = myStatisitcData.HeadSotData.KillSum == 0 ? 0 : (float)myStatisitcData.HeadSotData.HeadShotSum / myStatisitcData.HeadSotData.KillSum;
        }

        static void ComputeNadesData()
        {
            myStatisitcData.allStatisticData.NadesValueStat = 0;
        }
    }
}
