/*
 * Turns the text of existing ARK and Palworld server config files into settings objects. For ARK,
 * ParseIni builds an IniData lookup of section, key and value for each of the two files. ImportArk
 * then copies each recognised key into a fresh ArkServerSettings and keeps that object's own
 * default whenever a key is missing or does not parse. For Palworld, ImportPalworld finds the
 * single OptionSettings=(...) line, breaks it into key=value pairs with SplitTopLevel, unquotes
 * string values and maps known keys onto a fresh PalworldServerSettings. Unknown keys and lines
 * without '=' are skipped rather than reported, and the class holds no state.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using GsConfigTool.Models;

namespace GsConfigTool.Services;

/// <summary>
/// Parses existing Game.ini / GameUserSettings.ini / PalWorldSettings.ini files
/// and populates ArkServerSettings / PalworldServerSettings from them.
/// </summary>
public static class ConfigImportService
{
    // ── ARK ────────────────────────────────────────────────────────────────

    public static ArkServerSettings ImportArk(string gusContent, string gameIniContent)
    {
        var settings = new ArkServerSettings();
        // Both files are parsed up front. Section names are lowercased when stored and when looked
        // up, so [serversettings] and [ServerSettings] match.
        var gus  = ParseIni(gusContent);
        var game = ParseIni(gameIniContent);

        // GameUserSettings [SessionSettings]
        settings.ServerName     = gus.Get("SessionSettings", "SessionName",        settings.ServerName);
        // Each getter gets the current property value as its default, so an absent or unparsable
        // key leaves the ArkServerSettings default in place; e.g. MaxPlayers=abc keeps the value
        // set by the constructor.
        settings.MaxPlayers     = gus.GetInt ("SessionSettings", "MaxPlayers",     settings.MaxPlayers);
        settings.QueryPort      = gus.GetInt ("SessionSettings", "QueryPort",      settings.QueryPort);

        // GameUserSettings [ServerSettings]
        settings.ServerPassword = gus.Get("ServerSettings", "ServerPassword",     settings.ServerPassword);
        settings.AdminPassword  = gus.Get("ServerSettings", "ServerAdminPassword",settings.AdminPassword);
        // GetBool treats True in any letter case, or 1, as true. Any other present value, such as
        // 0, yes or false, becomes false, while a missing key keeps the default.
        settings.PvE                    = gus.GetBool ("ServerSettings", "ServerPVE",                   settings.PvE);
        settings.ServerHardcore         = gus.GetBool ("ServerSettings", "ServerHardcore",              settings.ServerHardcore);
        settings.CrosshairEnabled       = gus.GetBool ("ServerSettings", "ServerCrosshair",             settings.CrosshairEnabled);
        settings.MapPlayerLocation      = gus.GetBool ("ServerSettings", "MapPlayerLocation",           settings.MapPlayerLocation);
        settings.PreventOfflinePvP      = gus.GetBool ("ServerSettings", "PreventOfflinePvP",           settings.PreventOfflinePvP);
        settings.PreventTribeAlliances  = gus.GetBool ("ServerSettings", "PreventTribeAlliances",       settings.PreventTribeAlliances);
        settings.AllowThirdPersonPlayer = gus.GetBool ("ServerSettings", "AllowThirdPersonPlayer",      settings.AllowThirdPersonPlayer);
        // Floats are read with the invariant culture, so 1.5 parses the same under every system
        // locale, while 1,5 fails and keeps the default.
        settings.DifficultyOffset       = gus.GetFloat("ServerSettings", "DifficultyOffset",            settings.DifficultyOffset);
        settings.OverrideOfficialDifficulty = gus.GetFloat("ServerSettings","OverrideOfficialDifficulty",settings.OverrideOfficialDifficulty);
        settings.XPMultiplier           = gus.GetFloat("ServerSettings", "XPMultiplier",                settings.XPMultiplier);
        settings.TamingSpeedMultiplier  = gus.GetFloat("ServerSettings", "TamingSpeedMultiplier",       settings.TamingSpeedMultiplier);
        settings.HarvestAmountMultiplier= gus.GetFloat("ServerSettings", "HarvestAmountMultiplier",     settings.HarvestAmountMultiplier);
        settings.HarvestHealthMultiplier= gus.GetFloat("ServerSettings", "HarvestHealthMultiplier",     settings.HarvestHealthMultiplier);
        settings.ResourcesRespawnPeriodMultiplier = gus.GetFloat("ServerSettings","ResourcesRespawnPeriodMultiplier",settings.ResourcesRespawnPeriodMultiplier);
        settings.MatingIntervalMultiplier       = gus.GetFloat("ServerSettings","MatingIntervalMultiplier",       settings.MatingIntervalMultiplier);
        settings.EggHatchSpeedMultiplier        = gus.GetFloat("ServerSettings","EggHatchSpeedMultiplier",        settings.EggHatchSpeedMultiplier);
        settings.BabyMatureSpeedMultiplier      = gus.GetFloat("ServerSettings","BabyMatureSpeedMultiplier",      settings.BabyMatureSpeedMultiplier);
        settings.BabyFoodConsumptionSpeedMultiplier = gus.GetFloat("ServerSettings","BabyFoodConsumptionSpeedMultiplier",settings.BabyFoodConsumptionSpeedMultiplier);
        settings.DayCycleSpeedScale     = gus.GetFloat("ServerSettings", "DayCycleSpeedScale",    settings.DayCycleSpeedScale);
        settings.DayTimeSpeedScale      = gus.GetFloat("ServerSettings", "DayTimeSpeedScale",     settings.DayTimeSpeedScale);
        settings.NightTimeSpeedScale    = gus.GetFloat("ServerSettings", "NightTimeSpeedScale",   settings.NightTimeSpeedScale);
        settings.PlayerDamageMultiplier = gus.GetFloat("ServerSettings","PlayerDamageMultiplier", settings.PlayerDamageMultiplier);
        settings.PlayerResistanceMultiplier = gus.GetFloat("ServerSettings","PlayerResistanceMultiplier",settings.PlayerResistanceMultiplier);
        settings.PlayerWaterDrainMultiplier = gus.GetFloat("ServerSettings","PlayerWaterDrainMultiplier",settings.PlayerWaterDrainMultiplier);
        settings.PlayerFoodDrainMultiplier  = gus.GetFloat("ServerSettings","PlayerFoodDrainMultiplier", settings.PlayerFoodDrainMultiplier);
        settings.PlayerStaminaDrainMultiplier=gus.GetFloat("ServerSettings","PlayerStaminaDrainMultiplier",settings.PlayerStaminaDrainMultiplier);
        settings.PlayerHealthRecoveryMultiplier=gus.GetFloat("ServerSettings","PlayerHealthRecoveryMultiplier",settings.PlayerHealthRecoveryMultiplier);
        settings.DinoDamageMultiplier       = gus.GetFloat("ServerSettings","DinoDamageMultiplier",       settings.DinoDamageMultiplier);
        settings.DinoResistanceMultiplier   = gus.GetFloat("ServerSettings","DinoResistanceMultiplier",   settings.DinoResistanceMultiplier);
        settings.TamedDinoDamageMultiplier  = gus.GetFloat("ServerSettings","TamedDinoDamageMultiplier",  settings.TamedDinoDamageMultiplier);
        settings.TamedDinoResistanceMultiplier=gus.GetFloat("ServerSettings","TamedDinoResistanceMultiplier",settings.TamedDinoResistanceMultiplier);
        settings.MaxTamedDinos              = gus.GetInt  ("ServerSettings","MaxTamedDinos",              settings.MaxTamedDinos);
        settings.GlobalSpoilingTimeMultiplier = gus.GetFloat("ServerSettings","GlobalSpoilingTimeMultiplier",settings.GlobalSpoilingTimeMultiplier);
        settings.GlobalItemDecompositionTimeMultiplier=gus.GetFloat("ServerSettings","GlobalItemDecompositionTimeMultiplier",settings.GlobalItemDecompositionTimeMultiplier);
        settings.DisableStructureDecayPvE   = gus.GetBool ("ServerSettings","DisableStructureDecayPvE",   settings.DisableStructureDecayPvE);
        settings.MaxNumberOfPlayersInTribe  = gus.GetInt  ("ServerSettings","MaxNumberOfPlayersInTribe",  settings.MaxNumberOfPlayersInTribe);

        // Mod IDs
        settings.ActiveMods = gus.Get("ModInstaller", "ModIDs", settings.ActiveMods);

        // Game.ini PerLevelStatsMultipliers
        var pls = settings.PerLevelStats;
        // Turns true as soon as a single per-level multiplier for any stat index is present in
        // Game.ini, and then enables UseCustomPerLevelStats.
        bool anyCustom = false;
        for (int i = 0; i < PerLevelStats.StatNames.Length; i++)
        {
            // The stat index goes in brackets, e.g. i = 3 gives PerLevelStatsMultiplier_Player[3].
            // The loop covers indexes 0 through StatNames.Length - 1.
            string pKey = $"PerLevelStatsMultiplier_Player[{i}]";
            string wKey = $"PerLevelStatsMultiplier_DinoWild[{i}]";
            string tKey = $"PerLevelStatsMultiplier_DinoTamed[{i}]";

            // GetRaw is used instead of GetFloat so that a key's presence can be told apart from
            // its value. The lowercase section name matches however the file writes it, because
            // IniData lowercases sections.
            var pVal = game.GetRaw("/script/shootergame.shootergamemode", pKey);
            var wVal = game.GetRaw("/script/shootergame.shootergamemode", wKey);
            var tVal = game.GetRaw("/script/shootergame.shootergamemode", tKey);

            // A present key overwrites its slot even when the value does not parse, in which case
            // ParseFloat yields 0 rather than the previous value. Slots with no key keep their
            // defaults.
            if (pVal != null) { pls.Player[i]    = ParseFloat(pVal); anyCustom = true; }
            if (wVal != null) { pls.DinoWild[i]  = ParseFloat(wVal); anyCustom = true; }
            if (tVal != null) { pls.DinoTamed[i] = ParseFloat(tVal); anyCustom = true; }
        }
        settings.UseCustomPerLevelStats = anyCustom;

        return settings;
    }

    // ── Palworld ───────────────────────────────────────────────────────────

    public static PalworldServerSettings ImportPalworld(string iniContent)
    {
        var settings = new PalworldServerSettings();

        // All Palworld options sit on one line. The first trimmed line starting with
        // OptionSettings=( is used, matched case-sensitively, and later ones are ignored; trimming
        // also drops a trailing carriage return.
        var optLine = iniContent.Split('\n')
            .Select(l => l.Trim())
            .FirstOrDefault(l => l.StartsWith("OptionSettings=("));
        // With no such line, the freshly constructed settings object is returned unchanged.
        if (optLine == null) return settings;

        // Extract everything between OptionSettings=( and )
        string opts = optLine["OptionSettings=(".Length..].TrimEnd(')');

        // Split on commas that are NOT inside parentheses
        var kvPairs = SplitTopLevel(opts);
        // Each piece is one key=value pair. For example, Difficulty=None,ServerName="A,B" yields
        // two pieces, because the comma inside the quotes is not a split point.
        foreach (var kv in kvPairs)
        {
            // The split is at the first '=', so a value may itself contain '='. Pieces without any
            // '=' are ignored.
            int eq = kv.IndexOf('=');
            if (eq < 0) continue;
            string key = kv[..eq].Trim();
            string val = kv[(eq+1)..].Trim();
            // A quoted value loses its outer quotes, and each backslash escape is reduced to the
            // escaped character, which reverses the generator's Q helper; e.g. "My \"Pal\""
            // becomes My "Pal". The Length > 1 check stops a lone quote character from being
            // sliced.
            if (val.Length > 1 && val[0] == '"' && val[^1] == '"') val = Regex.Replace(val[1..^1], @"\\(.)", "$1");

            // Keys match case-sensitively, and unknown keys fall through with no effect. Booleans
            // are true only for the exact text True, unlike the ARK GetBool, and numbers that do
            // not parse become 0.
            switch (key)
            {
                case "Difficulty":                  settings.Difficulty              = val; break;
                case "DayTimeSpeedRate":            settings.DayTimeSpeedRate        = ParseFloat(val); break;
                case "NightTimeSpeedRate":          settings.NightTimeSpeedRate      = ParseFloat(val); break;
                case "ExpRate":                     settings.ExpRate                 = ParseFloat(val); break;
                case "PalCaptureRate":              settings.PalCaptureRate          = ParseFloat(val); break;
                case "PalSpawnNumRate":             settings.PalSpawnNumRate         = ParseFloat(val); break;
                case "PalDamageRateAttack":         settings.PalDamageRateAttack     = ParseFloat(val); break;
                case "PalDamageRateDefense":        settings.PalDamageRateDefense    = ParseFloat(val); break;
                case "PlayerDamageRateAttack":      settings.PlayerDamageRateAttack  = ParseFloat(val); break;
                case "PlayerDamageRateDefense":     settings.PlayerDamageRateDefense = ParseFloat(val); break;
                case "EnemyDropItemRate":           settings.EnemyDropItemRate       = ParseFloat(val); break;
                case "DeathPenalty":                settings.DeathPenalty            = val; break;
                case "bIsPvP":                      settings.bIsPvP                  = val == "True"; break;
                case "bEnablePlayerToPlayerDamage": settings.bEnablePlayerToPlayerDamage = val == "True"; break;
                case "bEnableFriendlyFire":         settings.bEnableFriendlyFire     = val == "True"; break;
                case "ServerName":                  settings.ServerName              = val; break;
                case "ServerDescription":           settings.ServerDescription       = val; break;
                case "AdminPassword":               settings.AdminPassword           = val; break;
                case "ServerPassword":              settings.ServerPassword          = val; break;
                case "PublicPort":                  settings.PublicPort              = ParseInt(val); break;
                case "PublicIP":                    settings.PublicIP                = val; break;
                case "ServerPlayerMaxNum":          settings.ServerPlayerMaxNum      = ParseInt(val); break;
                case "RCONEnabled":                 settings.RCONEnabled             = val == "True"; break;
                case "RCONPort":                    settings.RCONPort                = ParseInt(val); break;
                case "CollectionDropRate":          settings.CollectionDropRate      = ParseFloat(val); break;
                case "CollectionObjectHpRate":      settings.CollectionObjectHpRate  = ParseFloat(val); break;
                case "CollectionObjectRespawnSpeedRate": settings.CollectionObjectRespawnSpeedRate = ParseFloat(val); break;
                case "BuildObjectDamageRate":       settings.BuildObjectDamageRate   = ParseFloat(val); break;
                case "BuildObjectDeteriorationDamageRate": settings.BuildObjectDeteriorationDamageRate = ParseFloat(val); break;
                case "BaseCampMaxNum":              settings.BaseCampMaxNum          = ParseInt(val); break;
                case "BaseCampWorkerMaxNum":        settings.BaseCampWorkerMaxNum    = ParseInt(val); break;
                case "DropItemMaxNum":              settings.DropItemMaxNum          = ParseInt(val); break;
                case "bEnableFastTravel":           settings.bEnableFastTravel       = val == "True"; break;
                case "bIsStartLocationSelectByMap": settings.bIsStartLocationSelectByMap = val == "True"; break;
                case "bEnableNonLoginPenalty":      settings.bEnableNonLoginPenalty  = val == "True"; break;
                case "bEnableInvaderEnemy":         settings.bEnableInvaderEnemy     = val == "True"; break;
                case "bUseAuth":                    settings.bUseAuth               = val == "True"; break;
                case "BanListURL":                  settings.BanListURL              = val; break;
            }
        }

        return settings;
    }

    // ── Helpers ────────────────────────────────────────────────────────────

    /// <summary>Split a comma-separated list but ignore commas inside parentheses and quoted strings.</summary>
    private static IEnumerable<string> SplitTopLevel(string s)
    {
        // depth counts open parentheses outside quotes, start marks where the current piece began,
        // and quoted tracks whether the scan is inside a double-quoted string.
        int depth  = 0;
        int start  = 0;
        bool quoted = false;
        for (int i = 0; i < s.Length; i++)
        {
            // Inside quotes, a backslash skips the next character, so an escaped quote does not
            // end the string; outside quotes, a backslash has no special meaning. Because of the
            // branch order, parentheses and commas inside quotes are never counted.
            if (quoted && s[i] == '\\') i++;
            else if (s[i] == '"') quoted = !quoted;
            else if (quoted) continue;
            else if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
            else if (s[i] == ',' && depth == 0)
            {
                // For example, A=1,B=(x,y),C="a,b" yields A=1, B=(x,y) and C="a,b". The comma in
                // (x,y) is at depth 1 and is skipped.
                yield return s[start..i];
                start = i + 1;
            }
        }
        // The last piece is yielded only if it is non-empty, so a trailing comma or empty input
        // adds nothing. Two adjacent commas still yield an empty piece between them.
        if (start < s.Length) yield return s[start..];
    }

    /// <summary>
    /// The invariant culture makes the dot the decimal separator on every system. Text that does
    /// not parse becomes 0, and so does it in ParseInt below.
    /// </summary>
    private static float ParseFloat(string v) =>
        float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;

    private static int ParseInt(string v) =>
        int.TryParse(v, out var i) ? i : 0;

    // ── INI parser ─────────────────────────────────────────────────────────

    private class IniData
    {
        /// <summary>
        /// Outer keys are lowercased section names. Inner dictionaries compare keys ignoring case,
        /// so MaxPlayers and maxplayers reach the same entry.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _data = new();

        public void Set(string section, string key, string value)
        {
            string sKey = section.ToLowerInvariant();
            if (!_data.ContainsKey(sKey)) _data[sKey] = new(StringComparer.OrdinalIgnoreCase);
            // A repeated key in one section overwrites the earlier one, so the last occurrence in
            // the file wins.
            _data[sKey][key] = value;
        }

        /// <summary>
        /// Returns null for a missing section or key. The typed getters below turn that null into
        /// their default.
        /// </summary>
        public string? GetRaw(string section, string key)
        {
            string sKey = section.ToLowerInvariant();
            if (_data.TryGetValue(sKey, out var sec) && sec.TryGetValue(key, out var val))
                return val;
            return null;
        }

        public string Get(string section, string key, string def = "")     => GetRaw(section, key) ?? def;
        /// <summary>
        /// float.TryParse returns false for null, so a missing key and an unparsable value both
        /// give def.
        /// </summary>
        public float  GetFloat(string section, string key, float def = 0f) => float.TryParse(GetRaw(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : def;
        public int    GetInt(string section, string key, int def = 0)      => int.TryParse(GetRaw(section, key), out var v) ? v : def;
        public bool   GetBool(string section, string key, bool def = false)
        {
            var raw = GetRaw(section, key);
            if (raw == null) return def;
            return raw.Equals("True", StringComparison.OrdinalIgnoreCase) || raw == "1";
        }
    }

    private static IniData ParseIni(string content)
    {
        var data   = new IniData();
        // Key lines that come before any [section] header are stored under the empty section name.
        string sec = "";
        // Splitting on '\n' and trimming each line handles both \n and \r\n line endings.
        foreach (var rawLine in content.Split('\n'))
        {
            var line = rawLine.Trim();
            // Blank lines and whole-line comments starting with ; or # are dropped. A ; later in a
            // line stays part of the value.
            if (string.IsNullOrEmpty(line) || line.StartsWith(';') || line.StartsWith('#')) continue;
            // A header must both start with [ and end with ]. Its inner text, lowercased, becomes
            // the section for the lines that follow.
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                sec = line[1..^1].ToLowerInvariant();
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq < 0) continue;
            // Lines are split at the first '=', so ModIDs=1,2=3 gives key ModIDs and value 1,2=3,
            // with both sides trimmed.
            string key   = line[..eq].Trim();
            string value = line[(eq+1)..].Trim();
            data.Set(sec, key, value);
        }
        return data;
    }
}
