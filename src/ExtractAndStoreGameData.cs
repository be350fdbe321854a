/*
 * Turns the game-state JSON that an external extractor writes to Sample.txt into a small set of
 * byte values and hands them to the serial sender. Each Execute call reads and parses the file
 * into cs2RawInputVar. NormalizeInput then derives the bytes in myNormalizedInputData from that
 * sample and from the previous one, and UsbTransmitter.ExportDataToUsb sends them. The parsed
 * sample is kept in Prev_cs2RawInputVar so the next call can detect a change of observed player.
 * All of this state is static and shared with UsbTransmitter and Statistics, which read the
 * normalized bytes and the raw sample.
 */
using System;
using System.IO;

namespace CS2_Lights
{
    class ExtractAndStoreGameData
    {
        /// <summary>
        /// Latest normalized values, written only by NormalizeInput. GameOnGoing, GameWarmup,
        /// SpectateNewPlayer and RoundLive are 0/1 flags that ExportDataToUsb packs into one mode
        /// byte, and the other fields are sent as they are. Any field that a sample does not update
        /// keeps its previous value.
        /// </summary>
        public class myNormalizedInputData
        {
            public static byte GameOnGoing;
            public static byte GameWarmup;
            public static byte SpectateNewPlayer;
            public static byte RoundLive;
            public static byte HealthLevel;
            public static byte ArmorLevel;
            public static byte AmmoLevel;
            public static byte TotalKills;
            public static byte HsKills;
            public static byte RoundNr;
            public static byte BombInfo;
            public static byte Smoke;
            public static byte Flash;
            public static byte Fire;
        }

        /// <summary>
        /// Root of the deserialized JSON. Newtonsoft fills each property from the key of the same
        /// name, and a key absent from the file leaves its property null for objects or 0/false for
        /// values.
        /// </summary>
        public class cs2RawInputCls
        {
            public map_def   map    { get; set; }
            public round_def round  { get; set; }
            public player_def  player { get; set; }
        }

        public class map_def
        {
            public string   mode                   { get; set; }
            public string   name                   { get; set; }
            public string   phase                  { get; set; }
            public int      round                  { get; set; }
            public team_def team_ct                { get; set; }
            public team_def team_t                 { get; set; }
            public int      num_matches_to_win_series  { get; set; }
            public int      current_spectators      { get; set; }
            public int      souvenirs_total         { get; set; }
        }

        public class team_def
        {
            public int score      { get; set; }
            public int consecutive_round_losses  { get; set; }
            public int timeouts_remaining      { get; set; }
            public int matches_won_this_series { get; set; }
        }

        public class round_def
        {
            public string  phase  { get; set; }
            public string win_team { get; set; }
            public string bomb     { get; set; }
        }

        public class player_def
        {
            public state_def    state   { get; set; }
            public weapons_def  weapons { get; set; }
            public match_stats_def  match_stats { get; set; }
        }

        public class state_def
        {
            public int   health  { get; set; }
            public int   armor     { get; set; }
            public bool  helmet         { get; set; }
            public int   flashed        { get; set; }
            public int   smoked         { get; set; }
            public int   burning        { get; set; }
            public int   money          { get; set; }
            public int   round_kills    { get; set; }
            public int   round_killhs          { get; set; }
            public int equip_value { get; set; }
        }

        /// <summary>
        /// Nine fixed slots that GetActiveWeapon scans in order; unused slots stay null.
        /// </summary>
        public class weapons_def
        {
            public weapon_def weapon_0 { get; set; }
            public weapon_def weapon_1 { get; set; }
            public weapon_def weapon_2 { get; set; }
            public weapon_def weapon_3 { get; set; }
            public weapon_def weapon_4 { get; set; }
            public weapon_def weapon_5 { get; set; }
            public weapon_def weapon_6 { get; set; }
            public weapon_def weapon_7 { get; set; }
            public weapon_def weapon_8 { get; set; }
        }

        public class weapon_def
        {
            public string  name       { get; set; }
            public string  paintkit { get; set; }
            public string  type  { get; set; }
            public int      ammo_clip   { get; set; }
            public int      ammo_clip_max{ get; set; }
            public int      ammo_reserve  { get; set; }
            public string  state       { get; set; }

        }


        public class match_stats_def
        {
            public int   kills    { get; set; }
            public int   assists  { get; set; }
            public int   deaths   { get; set; }
            public int   mvps     { get; set; }
            public int   score { get; set; }
        }

        /// <summary>
        /// Sample parsed on the current tick, also read directly by Statistics.
        /// </summary>
        public static cs2RawInputCls cs2RawInputVar;
        /// <summary>
        /// Sample from the last tick whose normalization finished without throwing; null until that
        /// first happens.
        /// </summary>
        public static cs2RawInputCls Prev_cs2RawInputVar;

        /// <summary>
        /// Static, so it keeps the last active weapon found when a later sample has none active.
        /// </summary>
        public static weapon_def  activeWeapon;

        /// <summary>
        /// Sends whatever myNormalizedInputData holds even when GetFile failed, so an unreadable
        /// file makes the previous values go out again.
        /// </summary>
        public static void Execute()
        {
            GetFile();
            UsbTransmitter.ExportDataToUsb();
        }

        static void GetFile()
        {
            try
            {
                // Failures here, in parsing or in NormalizeInput (missing file, malformed JSON, a
                // null result or a null section such as player.state), are swallowed by the catch
                // below. Fields written before the throw keep their new values, and the rest keep
                // their old contents.
                StreamReader myFileReader = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\Sample.txt");

                string tempString = myFileReader.ReadToEnd();
                myFileReader.Close();

                cs2RawInputVar = Newtonsoft.Json.JsonConvert.DeserializeObject<cs2RawInputCls>(tempString);

                NormalizeInput();
                // Stored only after NormalizeInput so that its change detection compares against
                // the prior sample rather than this one.
                Prev_cs2RawInputVar = cs2RawInputVar;
            }
            catch (Exception)
            {
                
            }
        }

        public static void NormalizeInput()
        {
            // Without both map and player the game is treated as not running. The else branch
            // clears only the mode flags and BombInfo, so health, ammo and the other levels keep
            // their last values.
            if (cs2RawInputVar.map != null && cs2RawInputVar.player!=null)
            {
                myNormalizedInputData.GameOnGoing = 1;

                if ((cs2RawInputVar.map.phase != null) && ("warmup" == cs2RawInputVar.map.phase))
                {
                    myNormalizedInputData.GameWarmup = 1;
                }
                else
                {
                    myNormalizedInputData.GameWarmup = 0;
                }

                if ((cs2RawInputVar.round != null) && (cs2RawInputVar.round.phase != null) && ("live" == cs2RawInputVar.round.phase))
                {
                    myNormalizedInputData.RoundLive = 1;

                    // Flags a change of observed player against the previous sample: set when
                    // equipment value or helmet changed, when health went up, or when the death
                    // count changed. Example: health 40 then 100 with equal equipment and helmet
                    // gives 1, while health 90 then 70 with equal values and deaths gives 0. When
                    // the round is not live this flag keeps its earlier value.
                    if ((Prev_cs2RawInputVar != null) && (Prev_cs2RawInputVar.player != null) &&
                         (!((cs2RawInputVar.player.state.equip_value == Prev_cs2RawInputVar.player.state.equip_value) &&
                            (cs2RawInputVar.player.state.helmet == Prev_cs2RawInputVar.player.state.helmet) &&
                            (cs2RawInputVar.player.state.health <= Prev_cs2RawInputVar.player.state.health)) ||
                          (cs2RawInputVar.player.match_stats.deaths != Prev_cs2RawInputVar.player.match_stats.deaths)))
                    {
                        myNormalizedInputData.SpectateNewPlayer = 1;
                    }
                    else
                    {
                        myNormalizedInputData.SpectateNewPlayer = 0;
                    }
                      
                }
                else
                {
                    myNormalizedInputData.RoundLive = 0;
                }

                // Ammo updates only when slot 0 exists and the active weapon's clip size is
                // nonzero; otherwise AmmoLevel keeps its earlier value.
                if (cs2RawInputVar.player.weapons.weapon_0 != null)
                {
                    GetActiveWeapon();
                    if (0 != activeWeapon.ammo_clip_max)
                    {
                        // Clip fill as a percentage, truncated by the byte cast: 15 of 30 rounds
                        // gives 0.5 * 100 = 50.
                        myNormalizedInputData.AmmoLevel = (byte)(((float)activeWeapon.ammo_clip / activeWeapon.ammo_clip_max) * 100);
                    }
                    else
                    {
                    }
                }


                // Bomb code: 1 for "planted", 2 for "exploded", 3 for any other reported state, 0
                // when the round or bomb entry is absent.
                if ((cs2RawInputVar.round != null) && (cs2RawInputVar.round.bomb != null))
                {
                    if ("planted" == cs2RawInputVar.round.bomb)
                    {
                        myNormalizedInputData.BombInfo = 1;
                    }
                    else if ("exploded" == cs2RawInputVar.round.bomb)
                    {
                        myNormalizedInputData.BombInfo = 2;
                    }
                    else
                    {
                        myNormalizedInputData.BombInfo = 3;
                    }
                }
                else
                {
                    myNormalizedInputData.BombInfo = 0;
                }


                // Narrowing casts keep only the low eight bits in the default unchecked context,
                // so a value of 256 would become 0.
                myNormalizedInputData.HealthLevel = (byte)cs2RawInputVar.player.state.health;
                myNormalizedInputData.ArmorLevel = (byte)cs2RawInputVar.player.state.armor;
                myNormalizedInputData.TotalKills = (byte)cs2RawInputVar.player.state.round_kills;
                myNormalizedInputData.HsKills = (byte)cs2RawInputVar.player.state.round_killhs;
                myNormalizedInputData.RoundNr = (byte)cs2RawInputVar.map.round;
                // Dividing by 2.55 rescales 0–255 to 0–100: 255 gives 100, and 128 gives 50 after
                // truncation.
                myNormalizedInputData.Smoke = (byte)(cs2RawInputVar.player.state.smoked / 2.55f);
                myNormalizedInputData.Flash = (byte)(cs2RawInputVar.player.state.flashed / 2.55f);
                myNormalizedInputData.Fire = (byte)(cs2RawInputVar.player.state.burning / 2.55f);
            }
            else
            {
                myNormalizedInputData.GameOnGoing = 0;
                myNormalizedInputData.RoundLive = 0;
                myNormalizedInputData.SpectateNewPlayer = 0;
                myNormalizedInputData.GameWarmup = 0;
                myNormalizedInputData.BombInfo = 0;
            }
        }
        /// <summary>
        /// Takes the first of the nine slots whose state is "active", skipping null slots. If none
        /// is active, activeWeapon keeps the value from an earlier call.
        /// </summary>
        public static void GetActiveWeapon()
        {
            weapon_def[] weapons = new weapon_def[9] {cs2RawInputVar.player.weapons.weapon_0,
                                                   cs2RawInputVar.player.weapons.weapon_1,
                                                   cs2RawInputVar.player.weapons.weapon_2,
                                                   cs2RawInputVar.player.weapons.weapon_3,
                                                   cs2RawInputVar.player.weapons.weapon_4,
                                                   cs2RawInputVar.player.weapons.weapon_5,
                                                   cs2RawInputVar.player.weapons.weapon_6,
                                                   cs2RawInputVar.player.weapons.weapon_7,
                                                   cs2RawInputVar.player.weapons.weapon_8 };

            for (int weaponID = 0; weaponID < weapons.Length; weaponID++)
            {
                if (weapons[weaponID] != null)
                {
                    if ("active" == weapons[weaponID].state)
                    {
                        activeWeapon = weapons[weaponID];
                        break;
                    }
                }
            }
        }


    }
}
