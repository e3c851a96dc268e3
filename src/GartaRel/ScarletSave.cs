/*
 * Holds the player's persistent progress in one instance that survives scene loads, and moves it
 * to and from ES3 files: a main file and two backups. Awake builds the default map table, then
 * loads, then repairs the map table, in that order, because loading falls back to the defaults and
 * the repair needs the loaded table. Most setters change memory only; those with an ignoreWrite
 * flag call Write when it is false. Write saves the main file, reads two keys back, then copies
 * every field into both backups. The five-digit mapBackup string and the colon-separated
 * mapStateRedundancy string hold extra copies of map corruption levels.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using TalvoNo;
using GartaRel.Familiars;
using AlmeTro.RPG;
using UnityEngine;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;

#endregion

namespace GartaRel
{
    public class ScarletSave : MonoBehaviour
    {
        /// <summary>
        /// The single live instance, set in Awake; a second copy destroys its own GameObject
        /// instead.
        /// </summary>
        public static ScarletSave Instance;
        /// <summary>
        /// Holds one digit per map in the fixed order nightpine, plaguelands, ocean, scarletbridge,
        /// gartarel1, each giving that map's unlockedCorruptionLevel. ExtractMapString rebuilds it
        /// on each main save, and RecoverCorruptedMaps reads it back.
        /// </summary>
        public string mapBackup = "11111";

        public int currentTalentOffensiveTier;
        public int currentTalentDefensiveTier;
        public int gold;
        public int nightshard;
        public int bloodgem;
        public int shiningCoin;
        public string currentFamiliarSelected;

        /// <summary>
        /// Holds the selected talent id for each tier. SelectTalent indexes these arrays with
        /// tierIndex, so the index must fall inside the array, which is 0 to 4 at the default
        /// length.
        /// </summary>
        public string[] offensiveTierSelection = new string[5];
        public string[] defensiveTierSelection = new string[5];

        //Talents
        public Dictionary<string, TalentState> offensiveTalents = new();
        public Dictionary<string, TalentState> defensiveTalents = new();
        public Dictionary<string, TalentState> characterTalents = new();

        public Dictionary<string, UnlockableState> unlockableState = new();
        public Dictionary<string, FamiliarState> familiarsState = new();
        public Dictionary<string, string> selectedGlyphs = new();
        
        /// <summary>
        /// Holds one selected passive per hero, which SetSelectedCharacterPassive replaces as a
        /// whole.
        /// </summary>
        public Dictionary<Heroes, CharacterSelectedTalent>  characterSelectedPassives = new ();

        public Dictionary<string, MapState> maps = new();
        /// <summary>
        /// Fallback map table built in Awake. It is the load default for the maps key, the base for
        /// RecoverCorruptedMaps and the source GetMapById uses for ids missing from maps.
        /// </summary>
        private Dictionary<string, MapState> defaultMaps = new();

        /// <summary>
        /// Stores map id and level pairs written as id.level and joined by colons, parsed and
        /// rebuilt by the redundancy methods below. It is not among the keys SaveDataOnSettings
        /// writes.
        /// </summary>
        public string mapStateRedundancy = "nightpine.1:plaguelands.1:gartarel.1";
        public string defaultMapStateRedundancy = "nightpine.1:plaguelands.1:gartarel.1";
        public Dictionary<ExistingStats, PerkState> PerkStates = new();
        /// <summary>
        /// These array lengths match the defaults in LoadFromSettings, but a loaded array keeps
        /// whatever length was saved.
        /// </summary>
        public int[] enchantStock = new int[5];
        public string[] runeSlots = new string[30];
        public int[] powerUps = new int[5];
        public int[] deals = new int[19];

        /// <summary>
        /// Settings for the two backup files, created in Awake with the paths 001 and 002 and no
        /// encryption.
        /// </summary>
        public ES3Settings backup01settings;
        public ES3Settings backup02settings;

        public void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            // The backup settings must exist before Load runs, because Load falls back to reading
            // them.
            backup01settings = new ES3Settings("001", ES3.EncryptionType.None);
            backup02settings = new ES3Settings("002", ES3.EncryptionType.None);
            Instance = this;

            // The default table has to be built before Load, because a save without a maps key
            // loads this dictionary as its value.
            defaultMaps = new Dictionary<string, MapState>();


            defaultMaps.Add("nightpine", new MapState
            {
                id = "nightpine",
                unlocked = true,
                unlockedCorruptionLevel = 1
            });


            defaultMaps.Add("plaguelands", new MapState
            {
                id = "plaguelands",
                unlocked = false,
                unlockedCorruptionLevel = 1
            });

            defaultMaps.Add("ocean", new MapState
            {
                id = "ocean",
                unlocked = false,
                unlockedCorruptionLevel = 1
            });

            defaultMaps.Add("scarletbridge", new MapState
            {
                id = "scarletbridge",
                unlocked = false,
                unlockedCorruptionLevel = 1
            });

            defaultMaps.Add("gartarel1", new MapState
            {
                id = "gartarel1",
                unlocked = false,
                unlockedCorruptionLevel = 1
            });


            // Keeps the save object, and its loaded data, alive across scene loads.
            DontDestroyOnLoad(gameObject);

            // Load fills every field first; EnsureMapIntegrity then patches the loaded map table
            // and may Write.
            Load();
            EnsureMapIntegrity();
        }

        /// <summary>
        /// Repairs the map table in place. A null or empty table is rebuilt from the defaults and
        /// mapBackup, any gartarel entry is dropped, and missing scarletbridge and gartarel1
        /// entries are added locked at level 1. Each change is written at once. An exception, such
        /// as a non-digit character in mapBackup, is logged and stops the remaining steps.
        /// </summary>
        public void EnsureMapIntegrity()
        {
            try
            {
                if (maps != null)
                {
                    if (maps.Count == 0) RecoverCorruptedMaps();

                    // Removing this entry changes the saved table, so it is written straight away.
                    if (maps.ContainsKey("gartarel"))
                    {
                        maps.Remove("gartarel");
                        Write();
                    }

                    if (!maps.ContainsKey("scarletbridge"))
                    {
                        maps.Add("scarletbridge", new MapState
                        {
                            id = "scarletbridge",
                            unlocked = false,
                            unlockedCorruptionLevel = 1
                        });
                        Write();
                    }

                    if (!maps.ContainsKey("gartarel1"))
                    {
                        maps.Add("gartarel1", new MapState
                        {
                            id = "gartarel1",
                            unlocked = false,
                            unlockedCorruptionLevel = 1
                        });
                        Write();
                    }
                }
                else
                {
                    RecoverCorruptedMaps();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Replaces maps with the default table, then copies mapBackup digits onto each map's
        /// corruption level by position. Unlock flags stay at their default values; only the levels
        /// are restored. For example, mapBackup 31211 sets nightpine to 3, plaguelands to 1, ocean
        /// to 2, scarletbridge to 1 and gartarel1 to 1. A blank mapBackup skips both the digit copy
        /// and the Write.
        /// </summary>
        public void RecoverCorruptedMaps()
        {
            maps = defaultMaps;

            if (!string.IsNullOrWhiteSpace(mapBackup))
            {
                // Any length other than 5 leaves the default levels in place but still writes.
                // int.Parse throws on a non-digit character, which leaves the later maps unset.
                if (mapBackup.Length == 5) //5 maps
                {
                    if (maps.ContainsKey("nightpine"))
                    {
                        MapState map = maps["nightpine"];

                        if (map != null)
                            map.unlockedCorruptionLevel = int.Parse(mapBackup[0].ToString());
                    }

                    if (maps.ContainsKey("plaguelands"))
                    {
                        MapState map = maps["plaguelands"];

                        if (map != null)
                            map.unlockedCorruptionLevel = int.Parse(mapBackup[1].ToString());
                    }

                    if (maps.ContainsKey("ocean"))
                    {
                        MapState map = maps["ocean"];

                        if (map != null)
                            map.unlockedCorruptionLevel = int.Parse(mapBackup[2].ToString());
                    }

                    if (maps.ContainsKey("scarletbridge"))
                    {
                        MapState map = maps["scarletbridge"];

                        if (map != null)
                            map.unlockedCorruptionLevel = int.Parse(mapBackup[3].ToString());
                    }

                    if (maps.ContainsKey("gartarel1"))
                    {
                        MapState map = maps["gartarel1"];

                        if (map != null)
                            map.unlockedCorruptionLevel = int.Parse(mapBackup[4].ToString());
                    }
                }

                Write();
            }
        }

        /// <summary>
        /// Builds mapBackup by appending each map's level as text, in the same order
        /// RecoverCorruptedMaps reads it. A missing map is skipped and shortens the string, and a
        /// level of 10 or more adds two characters. Any resulting length other than 5 makes
        /// recovery ignore the digits.
        /// </summary>
        public void ExtractMapString()
        {
            var _mapBackup = "";
            if (maps.TryGetValue("nightpine", out var map) && map != null) _mapBackup += map.unlockedCorruptionLevel;

            if (maps.TryGetValue("plaguelands", out var map1) && map1 != null)
                _mapBackup += map1.unlockedCorruptionLevel;

            if (maps.TryGetValue("ocean", out var map2) && map2 != null) _mapBackup += map2.unlockedCorruptionLevel;

            if (maps.TryGetValue("scarletbridge", out var map3) && map3 != null) _mapBackup += map3.unlockedCorruptionLevel;
            if (maps.TryGetValue("gartarel1", out var map4) && map4 != null) _mapBackup += map4.unlockedCorruptionLevel;

            mapBackup = _mapBackup;
        }

        /// <summary>
        /// ignoreWrite defaults to true, so the selection stays in memory until something calls
        /// Write.
        /// </summary>
        public void SelectTalent(string id, bool isOffensive, int tierIndex, bool ignoreWrite = true)
        {
            if (isOffensive)
                offensiveTierSelection[tierIndex] = id;
            else
                defensiveTierSelection[tierIndex] = id;

            if (!ignoreWrite)
                Write();
        }

        /// <summary>
        /// Sets the stored level of a stat's perk, creating the entry, with its stat, on first use.
        /// </summary>
        public void PersistPerk(ExistingStats stat, int level, bool ignoreWrite = true)
        {
            if (PerkStates.ContainsKey(stat))
            {
                PerkState state = PerkStates[stat];
                state.amount = level;
                PerkStates[stat] = state;
            }
            else
            {
                PerkState state = new PerkState();
                state.amount = level;
                state.Stats = stat;
                PerkStates.Add(stat, state);
            }


            if (!ignoreWrite)
                Write();
        }

        /// <summary>
        /// Tries the main file, then backup 1, then backup 2. The main file is deleted as soon as
        /// its load fails, so the next Write recreates it. If both backups also fail, they are
        /// deleted too, and each field keeps the value it last received during the failed attempts.
        /// </summary>
        public void Load()
        {
            if (!LoadFromSettings())
            {
                ES3.DeleteFile(); //else delete saveslot: the next write makes it anew
                if (!LoadFromSettings(backup01settings))
                    if (!LoadFromSettings(backup02settings))
                    {
                        ES3.DeleteFile(backup01settings);
                        ES3.DeleteFile(backup02settings);
                    }
            }
        }

        /// <summary>
        /// Loads every key into its field from the given settings, or from the default file when
        /// settings is null; a missing key gives the listed default. It returns false on the first
        /// exception, and fields set by earlier lines keep their new values. That false result is
        /// what makes Load move on to the next file.
        /// </summary>
        private bool LoadFromSettings(ES3Settings settings = null)
        {
            if (settings == null)
                try
                {
                    PerkStates = ES3.Load("perks", new Dictionary<ExistingStats, PerkState>());
                    offensiveTalents = ES3.Load("offensiveTalents", new Dictionary<string, TalentState>());
                    defensiveTalents = ES3.Load("defensiveTalents", new Dictionary<string, TalentState>());
                    characterTalents = ES3.Load("characterTalents", new Dictionary<string, TalentState>());
                    unlockableState = ES3.Load("unlockables", new Dictionary<string, UnlockableState>());
                    currentTalentOffensiveTier = ES3.Load("currentTalentOffensiveTier", 0);
                    currentTalentDefensiveTier = ES3.Load("currentTalentDefensiveTier", 0);
                    gold = ES3.Load("gold", 0);
                    nightshard = ES3.Load("nightshard", 0);
                    defensiveTierSelection = ES3.Load("defensiveTier", new string[5]);
                    offensiveTierSelection = ES3.Load("offensiveTier", new string[5]);
                    maps = ES3.Load("maps", defaultMaps);
                    familiarsState = ES3.Load("familiars", new Dictionary<string, FamiliarState>());
                    currentFamiliarSelected = ES3.Load("selectedFamiliar", "");
                    bloodgem = ES3.Load("bloodgem", 0);
                    shiningCoin = ES3.Load("shiningCoin", 0);
                    // The default 11111 gives level 1 to all five maps.
                    mapBackup = ES3.Load("mapsstring", "11111");
                    characterSelectedPassives = ES3.Load("characterSelectedPassives", new Dictionary<Heroes, CharacterSelectedTalent>());
                    enchantStock = ES3.Load("enchantStock", new int[5]);
                    runeSlots = ES3.Load("runeSlots", new string[30]);
                    powerUps = ES3.Load("powerUps", new int[5]);
                    deals = ES3.Load("deals", new int[19]);
                    selectedGlyphs = ES3.Load("selectedGlyphs", new Dictionary<string, string>());
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return false;
                }
            else
                try
                {
                    PerkStates = ES3.Load("perks", new Dictionary<ExistingStats, PerkState>(), settings);
                    offensiveTalents = ES3.Load("offensiveTalents", new Dictionary<string, TalentState>(), settings);
                    defensiveTalents = ES3.Load("defensiveTalents", new Dictionary<string, TalentState>(), settings);
                    characterTalents = ES3.Load("characterTalents", new Dictionary<string, TalentState>(), settings);
                    unlockableState = ES3.Load("unlockables", new Dictionary<string, UnlockableState>(), settings);
                    currentTalentOffensiveTier = ES3.Load("currentTalentOffensiveTier", 0, settings);
                    currentTalentDefensiveTier = ES3.Load("currentTalentDefensiveTier", 0, settings);
                    gold = ES3.Load("gold", 0, settings);
                    nightshard = ES3.Load("nightshard", 0, settings);
                    defensiveTierSelection = ES3.Load("defensiveTier", new string[5], settings);
                    offensiveTierSelection = ES3.Load("offensiveTier", new string[5], settings);
                    maps = ES3.Load("maps", defaultMaps, settings);
                    familiarsState = ES3.Load("familiars", new Dictionary<string, FamiliarState>(), settings);
                    currentFamiliarSelected = ES3.Load("selectedFamiliar", "", settings);
                    bloodgem = ES3.Load("bloodgem", 0, settings);
                    shiningCoin = ES3.Load("shiningCoin", 0, settings);
                    mapBackup = ES3.Load("mapsstring", "11111", settings);
                    characterSelectedPassives = ES3.Load("characterSelectedPassives", new Dictionary<Heroes, CharacterSelectedTalent>(), settings);
                    enchantStock = ES3.Load("enchantStock", new int[5], settings);
                    runeSlots = ES3.Load("runeSlots", new string[30], settings);
                    powerUps = ES3.Load("powerUps", new int[5], settings);
                    deals = ES3.Load("deals", new int[19], settings);
                    selectedGlyphs = ES3.Load("selectedGlyphs", new Dictionary<string, string>(), settings);
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return false;
                }
        }

        /// <summary>
        /// Sets both tier indices in memory only; nothing is written.
        /// </summary>
        public void SaveTier(int offensiveTier, int defensiveTier)
        {
            currentTalentDefensiveTier = defensiveTier;
            currentTalentOffensiveTier = offensiveTier;
        }

        /// <summary>
        /// Adds or replaces the state keyed by its id, without writing.
        /// </summary>
        public void SaveUnlockable(UnlockableState state)
        {
            if (unlockableState.ContainsKey(state.id))
                unlockableState[state.id] = state;
            else
                unlockableState.Add(state.id, state);
        }

        /// <summary>
        /// Adds each delta to its currency, so negative values spend. The argument order is gold,
        /// nightshard, bloodgem, shiningCoin, which differs from the field order. Nothing is
        /// written.
        /// </summary>
        public void PersistCurrency(int g, int ns, int bg, int sc)
        {
            gold += g;
            bloodgem += bg;
            nightshard += ns;
            shiningCoin += sc;
        }

        /// <summary>
        /// With backupSave, the main save runs first so that ExtractMapString refreshes mapBackup
        /// before the backups copy it.
        /// </summary>
        public void Write(bool backupSave = true)
        {
            if (backupSave)
                try
                {
                    SaveDataOnSettings();

                    // Reading two keys back without defaults throws if they can't be loaded. That
                    // jumps to the catch before the backups are touched, so a failed main save
                    // leaves both backups as they were.
                    ES3.Load<Dictionary<string, UnlockableState>>("unlockables");
                    ES3.Load<Dictionary<string, TalentState>>("offensiveTalents");

                    // Write to backups
                    SaveDataOnSettings(backup01settings);
                    // The same check runs on backup 1 before backup 2 is overwritten.
                    ES3.Load<Dictionary<string, UnlockableState>>("unlockables", backup01settings);
                    ES3.Load<Dictionary<string, TalentState>>("offensiveTalents", backup01settings);
                    SaveDataOnSettings(backup02settings);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            else
                try
                {
                    // Saves the main file only, with no backups and no read-back.
                    SaveDataOnSettings();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
        }

        /// <summary>
        /// Writes every field under a fixed key, and these keys must match the ones in
        /// LoadFromSettings. Only the main-file path refreshes mapBackup, so the backup paths rely
        /// on Write having run a main save just before.
        /// </summary>
        public void SaveDataOnSettings(ES3Settings settings = null)
        {
            if (settings == null)
            {
                ExtractMapString();
                ES3.Save("perks", PerkStates);
                ES3.Save("unlockables", unlockableState);
                ES3.Save("gold", gold);
                ES3.Save("nightshard", nightshard);
                ES3.Save("currentTalentOffensiveTier", currentTalentOffensiveTier);
                ES3.Save("currentTalentDefensiveTier", currentTalentDefensiveTier);
                ES3.Save("offensiveTalents", offensiveTalents);
                ES3.Save("defensiveTalents", defensiveTalents);
                ES3.Save("characterTalents", characterTalents);
                ES3.Save("offensiveTier", offensiveTierSelection);
                ES3.Save("defensiveTier", defensiveTierSelection);
                ES3.Save("maps", maps);
                ES3.Save("familiars", familiarsState);
                ES3.Save("selectedFamiliar", currentFamiliarSelected);
                ES3.Save("bloodgem", bloodgem);
                ES3.Save("shiningCoin", shiningCoin);
                ES3.Save("mapsstring", mapBackup);
                ES3.Save("characterSelectedPassives", characterSelectedPassives);
                ES3.Save("enchantStock", enchantStock);
                ES3.Save("runeSlots", runeSlots);
                ES3.Save("powerUps", powerUps);
                ES3.Save("deals", deals);
                ES3.Save("selectedGlyphs", selectedGlyphs);
            }
            else
            {
                ES3.Save("perks", PerkStates, settings);
                ES3.Save("unlockables", unlockableState, settings);
                ES3.Save("gold", gold, settings);
                ES3.Save("nightshard", nightshard, settings);
                ES3.Save("currentTalentOffensiveTier", currentTalentOffensiveTier, settings);
                ES3.Save("currentTalentDefensiveTier", currentTalentDefensiveTier, settings);
                ES3.Save("offensiveTalents", offensiveTalents, settings);
                ES3.Save("defensiveTalents", defensiveTalents, settings);
                ES3.Save("characterTalents", characterTalents, settings);
                ES3.Save("offensiveTier", offensiveTierSelection, settings);
                ES3.Save("defensiveTier", defensiveTierSelection, settings);
                ES3.Save("maps", maps, settings);
                ES3.Save("familiars", familiarsState, settings);
                ES3.Save("selectedFamiliar", currentFamiliarSelected, settings);
                ES3.Save("bloodgem", bloodgem, settings);
                ES3.Save("shiningCoin", shiningCoin, settings);
                ES3.Save("mapsstring", mapBackup, settings);
                ES3.Save("characterSelectedPassives", characterSelectedPassives, settings);
                ES3.Save("enchantStock", enchantStock, settings);
                ES3.Save("runeSlots", runeSlots, settings);
                ES3.Save("powerUps", powerUps, settings);
                ES3.Save("deals", deals, settings);
                ES3.Save("selectedGlyphs", selectedGlyphs, settings);
            }
        }

        /// <summary>
        /// Returns the stored map if present. If it is absent but known in the defaults, it adds a
        /// new entry unlocked at level 1, whatever the default's unlocked flag says, and returns
        /// that entry; for example, ocean missing from maps comes back as an unlocked ocean at
        /// level 1. Unknown ids return null and add nothing. Nothing is written.
        /// </summary>
        public MapState GetMapById(string id)
        {
            if (maps.TryGetValue(id, out var map))
                return map;

            if (defaultMaps.TryGetValue(id, out var defaultMap))
            {
                maps.Add(id, new MapState
                {
                    id = defaultMap.id,
                    unlocked = true,
                    unlockedCorruptionLevel = 1
                });
                return maps[id];
            }

            return null;
        }

        /// <summary>
        /// Replaces the entry with the same id, or adds it when the id is not blank; a null state
        /// is ignored. state.id must not be null, because ContainsKey throws on a null key.
        /// </summary>
        public void SaveMapState(MapState state)
        {
            if (state != null)
            {
                if (maps.ContainsKey(state.id))
                {
                    maps[state.id] = state;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(state.id))
                        maps.Add(state.id, state);
                }
            }
        }

        //X:X:X
        //X.0
        //MapID.Redundancy
        public void IncrementMapProgressOnRedundancy(string id, int currentCorruptionLevel)
        {
            // Parses the redundancy string, raises the map to the next corruption level capped at
            // 8, and rebuilds the string. The level only rises. For example, with
            // nightpine.1:plaguelands.1:gartarel.1, a call for nightpine at level 2 gives
            // tempUnlock 3 and yields nightpine.3:plaguelands.1:gartarel.1. At level 8, the 9 is
            // clamped back to 8. An unknown id is added with the new level.
            var mapsDictionary = ConvertMapStateRedundancyToDictionary(mapStateRedundancy);
            var tempUnlock = Mathf.Clamp(currentCorruptionLevel + 1, 0,8);
            
            if (mapsDictionary.ContainsKey(id))
            {
                var map = mapsDictionary[id];
                var curLevel = map.unlockedCorruptionLevel;

                if (tempUnlock >= curLevel)
                    map.unlockedCorruptionLevel = tempUnlock;

                mapsDictionary[id] = map;
            }
            else
            {
                mapsDictionary.Add(id, new MapState
                {
                    id = id,
                    unlockedCorruptionLevel = tempUnlock
                });
            }

            mapStateRedundancy = ConvertDictionaryToMapStateRedundancy(mapsDictionary);
        }

        /// <summary>
        /// Returns a MapState freshly parsed from the string, so changing it does not change
        /// mapStateRedundancy. An unknown id returns null.
        /// </summary>
        public MapState GetMapStateFromRedundancy(string id)
        {
            var mapsDictionary = ConvertMapStateRedundancyToDictionary(mapStateRedundancy);
            return mapsDictionary.TryGetValue(id, out var map) ? map : null;
        }

        public void SaveCurrentFamiliarSelected(string currentSelected, bool ignoreWrite = true)
        {
            currentFamiliarSelected = currentSelected;
            
            if (!ignoreWrite)
                Write();
        }

        /// <summary>
        /// Adds or replaces the familiar's state keyed by its id and sets the selected familiar. A
        /// null state returns before the selection changes. Nothing is written.
        /// </summary>
        public void SaveFamiliarState(FamiliarState state, string currentSelected)
        {
            if (state == null)
                return;

            if (familiarsState.ContainsKey(state.id))
            {
                currentFamiliarSelected = currentSelected;
                familiarsState[state.id] = state;
            }
            else
            {
                currentFamiliarSelected = currentSelected;
                familiarsState.Add(state.id, state);
            }
        }

        public void RegisterTalent(TalentState state, bool isOffensiveTalent, bool isCharacterTalent,
            bool ignoreWrite = true)
        {
            // The character flag takes precedence over the offensive flag, and both false picks
            // the defensive talents. The indexer then adds or overwrites.
            var talents = isCharacterTalent ? characterTalents : (isOffensiveTalent ? offensiveTalents : defensiveTalents);
            
            talents[state.id] = state;

            if (!ignoreWrite)
                Write();
        }

        /// <summary>
        /// Splits on colons into id.level pairs and makes each an unlocked MapState. It throws on a
        /// pair without a dot, a non-integer level or a repeated id, and on an empty string, which
        /// yields one empty pair. The parameter hides the maps field inside this method.
        /// </summary>
        public Dictionary<string, MapState> ConvertMapStateRedundancyToDictionary(string mapStateRedundancy)
        {
            var dict = new Dictionary<string, MapState>();


            var maps = mapStateRedundancy.Split(':');

            foreach (var map in maps)
            {
                var split = map.Split('.');
                var id = split[0];
                var corruptionLevel = int.Parse(split[1]);

                dict.Add(id, new MapState
                {
                    id = id,
                    unlocked = true,
                    unlockedCorruptionLevel = corruptionLevel
                });
            }

            return dict;
        }

        /// <summary>
        /// Joins the id.level pairs with colons in the dictionary's enumeration order, then trims
        /// the trailing colon. An empty dictionary gives an empty string, which the parser above
        /// cannot read back.
        /// </summary>
        public string ConvertDictionaryToMapStateRedundancy(Dictionary<string, MapState> mapStates)
        {
            var redundancy = new StringBuilder();

            foreach (var kvp in mapStates)
                redundancy.Append(kvp.Key + "." + kvp.Value.unlockedCorruptionLevel + ":");

            return redundancy.ToString().TrimEnd(':');
        }

        /// <summary>
        /// Stores a new CharacterSelectedTalent for the hero, replacing any earlier one.
        /// </summary>
        public void SetSelectedCharacterPassive(Heroes hero, string passiveId, bool ignoreWrite = true)
        {
            if (characterSelectedPassives.ContainsKey(hero))
                characterSelectedPassives[hero] = new CharacterSelectedTalent(hero,passiveId);
            else
                characterSelectedPassives.Add(hero, new CharacterSelectedTalent(hero,passiveId));
            
            if(!ignoreWrite)
                Write();
        }
        
        /// <summary>
        /// Maps a passive id to its glyph id, adding or overwriting the entry.
        /// </summary>
        public void SetSelectedCharacterGlyph(string passiveId, string glyphId, bool ignoreWrite = true)
        {
            selectedGlyphs[passiveId] = glyphId;
            
            if(!ignoreWrite)
                Write();
        }
    }

    [Serializable]
    public class PerkState
    {
        public ExistingStats Stats;
        public int amount;
    }

    [Serializable]
    public class MapState
    {
        public string id;
        public bool unlocked;
        public int unlockedCorruptionLevel = 1;
        public float record = -1;
    }
    
    [Serializable]
    public class CharacterSelectedTalent
    {
        public Heroes hero;
        public string selectedTalentId;

        /// <summary>
        /// A public parameterless constructor lets serializers create instances.
        /// </summary>
        public CharacterSelectedTalent()
        {
        }
        
        public CharacterSelectedTalent(Heroes hero, string selectedTalentId)
        {
            this.hero = hero;
            this.selectedTalentId = selectedTalentId;
        }
    }
}
