/*
 * Builds game-state JSON shaped like Counter-Strike 2 posts and runs it through
 * ExtractAndStoreGameData's normalization. The tests then check the normalized fields the box is
 * driven from. Normalize keeps each parsed state as the previous one, so results can depend on the
 * call before.
 */
using Xunit;
using Newtonsoft.Json;
using CS2_Lights;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CS2_Lights.Tests
{
    public class GameDataTests
    {
        // A GAME STATE AS COUNTER-STRIKE 2 POSTS IT
        internal static string GameState(int health = 80, int equipValue = 2700, string bomb = "\"bomb\": \"planted\",", int round = 7,
            int kills = 4, int deaths = 2, int armor = 50) =>
            "{ \"provider\": { \"name\": \"Counter-Strike 2\", \"appid\": 730 }," +
            " \"map\": { \"mode\": \"competitive\", \"name\": \"de_dust2\", \"phase\": \"live\", \"round\": " + round + "," +
            "   \"team_ct\": { \"score\": 3 }, \"team_t\": { \"score\": 4 } }," +
            " \"round\": { \"phase\": \"live\", " + bomb + " \"win_team\": null }," +
            " \"player\": { \"steamid\": \"76561190000000000\", \"name\": \"me\", \"activity\": \"playing\"," +
            "   \"state\": { \"health\": " + health + ", \"armor\": " + armor + ", \"helmet\": true, \"flashed\": 255, \"smoked\": 51," +
            "     \"burning\": 0, \"money\": 1500, \"round_kills\": 2, \"round_killhs\": 1, \"equip_value\": " + equipValue + " }," +
            "   \"weapons\": {" +
            "     \"weapon_0\": { \"name\": \"weapon_knife\", \"type\": \"Knife\", \"state\": \"holstered\" }," +
            "     \"weapon_1\": { \"name\": \"weapon_ak47\", \"type\": \"Rifle\", \"ammo_clip\": 15, \"ammo_clip_max\": 30, \"ammo_reserve\": 90, \"state\": \"active\" } }," +
            "   \"match_stats\": { \"kills\": " + kills + ", \"assists\": 1, \"deaths\": " + deaths + ", \"mvps\": 0, \"score\": 9 } } }";

        // NORMALIZE AS ExtractAndStoreGameData.GetFile DOES
        internal static void Normalize(string json)
        {
            ExtractAndStoreGameData.cs2RawInputVar = JsonConvert.DeserializeObject<ExtractAndStoreGameData.cs2RawInputCls>(json);
            ExtractAndStoreGameData.NormalizeInput();
            // The state becomes the previous one only after normalizing, so the next call compares
            // against it. SpectateNewPlayer depends on that.
            ExtractAndStoreGameData.Prev_cs2RawInputVar = ExtractAndStoreGameData.cs2RawInputVar;
        }

        [Fact]
        public void LiveGameStateIsNormalizedForTheBox()
        {
            // Clearing the previous state makes this the first state seen, with nothing to compare
            // against.
            ExtractAndStoreGameData.Prev_cs2RawInputVar = null;
            Normalize(GameState());

            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.GameOnGoing);
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.GameWarmup);
            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.RoundLive);
            Assert.Equal(80, ExtractAndStoreGameData.myNormalizedInputData.HealthLevel);
            Assert.Equal(50, ExtractAndStoreGameData.myNormalizedInputData.ArmorLevel);
            // Ammo is expected as a percent of the clip: 15 of 30 gives 50.
            Assert.Equal(50, ExtractAndStoreGameData.myNormalizedInputData.AmmoLevel);
            // TotalKills comes from round_kills (2), not from match_stats kills (4).
            Assert.Equal(2, ExtractAndStoreGameData.myNormalizedInputData.TotalKills);
            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.HsKills);
            // Flashed 255 is expected as 100 and smoked 51 as 20, both percent of 255.
            Assert.Equal(100, ExtractAndStoreGameData.myNormalizedInputData.Flash);
            Assert.Equal(20, ExtractAndStoreGameData.myNormalizedInputData.Smoke);
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.Fire);
            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.BombInfo);
        }

        [Fact]
        public void BombWarmupAndMissingPlayerFollowTheGameState()
        {
            // Bomb states map to BombInfo as planted 1, exploded 2 and defused 3, with 0 when the
            // bomb key is absent.
            Normalize(GameState(bomb: "\"bomb\": \"exploded\","));
            Assert.Equal(2, ExtractAndStoreGameData.myNormalizedInputData.BombInfo);
            Normalize(GameState(bomb: "\"bomb\": \"defused\","));
            Assert.Equal(3, ExtractAndStoreGameData.myNormalizedInputData.BombInfo);
            Normalize(GameState(bomb: ""));
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.BombInfo);

            // Only the map's phase is followed by the round key, so this replace turns just the
            // map phase into warmup and leaves the round phase live.
            Normalize(GameState().Replace("\"phase\": \"live\", \"round\"", "\"phase\": \"warmup\", \"round\""));
            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.GameWarmup);

            // A state with only a provider, no map or player, must still normalize and report no
            // game and no live round.
            Normalize("{ \"provider\": { \"name\": \"Counter-Strike 2\" } }");
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.GameOnGoing);
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.RoundLive);
        }

        [Fact]
        public void NewPlayerIsSeenByAChangedEquipmentNotByLostHealth()
        {
            // Health falling from 100 to 60 with the same equipment is not taken as a switch to
            // another spectated player.
            Normalize(GameState(health: 100));
            Normalize(GameState(health: 60));
            Assert.Equal(0, ExtractAndStoreGameData.myNormalizedInputData.SpectateNewPlayer);

            // A changed equipment value (2700 to 4700) is what marks a new player.
            Normalize(GameState(health: 60, equipValue: 4700));
            Assert.Equal(1, ExtractAndStoreGameData.myNormalizedInputData.SpectateNewPlayer);
        }
    }
}
