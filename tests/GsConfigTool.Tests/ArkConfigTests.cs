/*
 * Tests the Ark generator by filling ArkServerSettings, calling
 * ArkConfigGeneratorService.Generate, which returns a (gameIni, gameUserSettings) tuple, and
 * checking the text for keys, values and the section headers they stand under. Floats are expected
 * with six decimals, such as 2.500000, and booleans as True or False. Optional blocks (server
 * password, per-level stats, cluster, RCON) are checked first absent, then present after one
 * setting changes. Round-trip tests feed the generated text to ConfigImportService.ImportArk, and
 * the last tests check a TemplateService preset and the per-game split from EngramLibraryService.
 */
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.Tests;

public class ArkConfigTests
{
    // the section header a key=value line stands under, or null when the key is missing
    private static string? SectionOf(string ini, string key)
    {
        // Holds the most recent header seen while scanning; a key found before any header also
        // yields null, the same as a missing key.
        string? section = null;
        // Trim strips a trailing carriage return left by splitting on '\n', so headers compare
        // equal to "[SessionSettings]" whatever the line endings.
        foreach (var line in ini.Split('\n').Select(l => l.Trim()))
        {
            if (line.StartsWith('[')) section = line;
            else if (line.StartsWith(key + "=")) return section;
        }
        return null;
    }

    [Fact]
    public void Generate_WritesSettingsIntoGameUserSettingsAndGameIni()
    {
        var s = new ArkServerSettings { ServerName = "Dino Land", XPMultiplier = 2.5f, MaxPlayers = 20, PvE = true, UnlockAllEngrams = true };
        s.EngramOverrides.Add(new EngramOverride { EngramClassName = "EngramEntry_Campfire_C", Hidden = true, EngramPointsCost = 5 });
        s.StackSizeOverrides.Add(new StackSizeOverride { ItemClassString = "PrimalItemResource_Wood_C", MaxItemQuantity = 500 });

        // The tuple comes back with Game.ini first and GameUserSettings.ini second.
        var (gameIni, gus) = ArkConfigGeneratorService.Generate(s);

        Assert.Equal("[SessionSettings]", SectionOf(gus, "SessionName"));
        Assert.Contains("SessionName=Dino Land", gus);
        // 2.5f is expected as 2.500000, the six-decimal float form used throughout.
        Assert.Contains("XPMultiplier=2.500000", gus);
        Assert.Contains("ServerPVE=True", gus);
        Assert.Contains("MaxPlayers=20", gus);
        // Game.ini must begin with this header, with nothing written before it.
        Assert.StartsWith("[/script/shootergame.shootergamemode]", gameIni);
        Assert.Contains("bAutoUnlockAllEngrams=True", gameIni);
        // Each engram override becomes one parenthesised entry whose class name is quoted.
        Assert.Contains("OverrideNamedEngramEntries=(EngramClassName=\"EngramEntry_Campfire_C\",EngramHidden=True,EngramPointsCost=5)", gameIni);
        Assert.Contains("ConfigOverrideItemMaxQuantity=(ItemClassString=\"PrimalItemResource_Wood_C\",Quantity=(MaxItemQuantity=500,bIgnoreMultiplier=False))", gameIni);
    }

    [Fact]
    public void Generate_LeavesOutEmptyServerPassword()
    {
        var s = new ArkServerSettings();
        // A new settings object writes no ServerPassword key at all, not an empty one.
        Assert.DoesNotContain("ServerPassword=", ArkConfigGeneratorService.Generate(s).gameUserSettings);

        s.ServerPassword = "geheim";
        var gus = ArkConfigGeneratorService.Generate(s).gameUserSettings;
        Assert.Contains("ServerPassword=geheim", gus);
        Assert.Equal("[ServerSettings]", SectionOf(gus, "ServerPassword"));
        // The admin password key sits in the same section even though it was never set here.
        Assert.Equal("[ServerSettings]", SectionOf(gus, "ServerAdminPassword"));
    }

    [Fact]
    public void Generate_WritesPerLevelStatsOnlyWhenCustomStatsAreUsed()
    {
        var s = new ArkServerSettings();
        s.PerLevelStats.Player[7] = 4f;
        // A changed value alone is not enough: with UseCustomPerLevelStats off, no per-level key
        // is written.
        Assert.DoesNotContain("PerLevelStatsMultiplier", ArkConfigGeneratorService.Generate(s).gameIni);

        s.UseCustomPerLevelStats = true;
        var gameIni = ArkConfigGeneratorService.Generate(s).gameIni;
        Assert.Contains("PerLevelStatsMultiplier_Player[7]=4.000000", gameIni);
        // Untouched entries are written too, as shown by Affinity index 11 at its default
        // 1.000000, so each array is emitted in full once the flag is on.
        Assert.Contains("PerLevelStatsMultiplier_DinoTamed_Affinity[11]=1.000000", gameIni);
    }

    [Fact]
    public void Generate_SkipsDisabledCreatures()
    {
        var s = new ArkServerSettings();
        s.CreatureMultipliers.Add(new CreatureMultiplier { DinoClassName = "Rex_Character_BP_C", DinoDamageMultiplier = 2f, TamingSpeedMultiplier = 3f });
        s.CreatureMultipliers.Add(new CreatureMultiplier { DinoClassName = "Raptor_Character_BP_C", Disabled = true });

        var gameIni = ArkConfigGeneratorService.Generate(s).gameIni;

        // One damage multiplier feeds both the wild and the tamed damage lists.
        Assert.Contains("DinoClassDamageMultipliers=(ClassName=\"Rex_Character_BP_C\",Multiplier=2.000000)", gameIni);
        Assert.Contains("TamedDinoClassDamageMultipliers=(ClassName=\"Rex_Character_BP_C\",Multiplier=2.000000)", gameIni);
        // A disabled creature leaves no trace, not even its class name.
        Assert.DoesNotContain("Raptor_Character_BP_C", gameIni);
    }

    [Fact]
    public void Generate_WritesClusterBlockOnlyWithClusterId()
    {
        var s = new ArkServerSettings();
        // Without a ClusterID, none of the cluster keys are written.
        Assert.DoesNotContain("ClusterID", ArkConfigGeneratorService.Generate(s).gameUserSettings);

        s.Cluster.ClusterID = "mycluster";
        s.Cluster.PreventDownloadDinos = true;
        var gus = ArkConfigGeneratorService.Generate(s).gameUserSettings;
        Assert.Equal("[ServerSettings]", SectionOf(gus, "ClusterID"));
        Assert.Contains("ClusterID=mycluster", gus);
        Assert.Contains("PreventDownloadDinos=True", gus);
        // ClusterPassword was never set, so it is left out rather than written empty.
        Assert.DoesNotContain("ClusterPassword=", gus);
    }

    [Fact]
    public void Generate_WritesRconKeysIntoServerSettingsOnlyWhenEnabled()
    {
        var s = new ArkServerSettings();
        s.RCON.RCONPort = 32330;
        // A set port does not count: with RCON disabled, no key containing "RCON" appears.
        Assert.DoesNotContain("RCON", ArkConfigGeneratorService.Generate(s).gameUserSettings);

        s.RCON.RCONEnabled = true;
        var gus = ArkConfigGeneratorService.Generate(s).gameUserSettings;
        Assert.Equal("[ServerSettings]", SectionOf(gus, "RCONEnabled"));
        Assert.Equal("[ServerSettings]", SectionOf(gus, "RCONPort"));
        Assert.Contains("RCONPort=32330", gus);
    }

    [Fact]
    public void ImportArk_ReadsBackGeneratedFiles()
    {
        var s = new ArkServerSettings
        {
            ServerName = "Import Test", ServerPassword = "pw", AdminPassword = "admin", MaxPlayers = 12, QueryPort = 27016,
            PvE = true, CrosshairEnabled = false, XPMultiplier = 3f, TamingSpeedMultiplier = 4.5f, DifficultyOffset = 1f,
            MaxTamedDinos = 1234, DisableStructureDecayPvE = true, ActiveMods = "731604991,889745138",
            UseCustomPerLevelStats = true
        };
        s.PerLevelStats.Player[0] = 2f;
        s.PerLevelStats.DinoWild[8] = 0.5f;
        s.PerLevelStats.DinoTamed[1] = 3f;
        var (gameIni, gus) = ArkConfigGeneratorService.Generate(s);

        // ImportArk takes GameUserSettings first and Game.ini second, the reverse of the Generate
        // tuple.
        var imported = ConfigImportService.ImportArk(gus, gameIni);

        Assert.Equal("Import Test", imported.ServerName);
        Assert.Equal("pw", imported.ServerPassword);
        Assert.Equal("admin", imported.AdminPassword);
        Assert.Equal(12, imported.MaxPlayers);
        Assert.Equal(27016, imported.QueryPort);
        Assert.True(imported.PvE);
        Assert.False(imported.CrosshairEnabled);
        Assert.Equal(3f, imported.XPMultiplier);
        Assert.Equal(4.5f, imported.TamingSpeedMultiplier);
        Assert.Equal(1f, imported.DifficultyOffset);
        Assert.Equal(1234, imported.MaxTamedDinos);
        Assert.True(imported.DisableStructureDecayPvE);
        Assert.Equal("731604991,889745138", imported.ActiveMods);
        Assert.True(imported.UseCustomPerLevelStats);
        Assert.Equal(2f, imported.PerLevelStats.Player[0]);
        Assert.Equal(0.5f, imported.PerLevelStats.DinoWild[8]);
        Assert.Equal(3f, imported.PerLevelStats.DinoTamed[1]);
    }

    [Fact]
    public void ImportArk_WithoutPerLevelStatsKeepsDefaultCurves()
    {
        var (_, gus) = ArkConfigGeneratorService.Generate(new ArkServerSettings());

        // An empty Game.ini gives no per-level keys, so the flag stays off and every Player value
        // stays at 1.
        var imported = ConfigImportService.ImportArk(gus, "");

        Assert.False(imported.UseCustomPerLevelStats);
        Assert.All(imported.PerLevelStats.Player, v => Assert.Equal(1f, v));
    }

    [Fact]
    public void ArkTemplate_ReachesGeneratedFiles()
    {
        // Single throws unless exactly one template has this name.
        var template = TemplateService.GetArkTemplates().Single(t => t.Name == "10x Boosted");

        var (gameIni, gus) = ArkConfigGeneratorService.Generate(template.Settings!);

        Assert.Contains("XPMultiplier=10.000000", gus);
        Assert.Contains("MaxTamedDinos=15000", gus);
        Assert.Contains("bAutoUnlockAllEngrams=True", gameIni);
    }

    [Fact]
    public void EngramLibrary_GivesEachGameItsOwnAndSharedEntries()
    {
        // Entries carry "Both", "ASE" or "ASA"; each game gets its own entries plus the shared
        // ones, never the other game's.
        var ase = EngramLibraryService.GetEngramsForGame(GameType.ArkSurvivalEvolved);
        var asa = EngramLibraryService.GetEngramsForGame(GameType.ArkSurvivalAscended);
        var aseCrates = EngramLibraryService.GetLootContainersForGame(GameType.ArkSurvivalEvolved);
        var asaCrates = EngramLibraryService.GetLootContainersForGame(GameType.ArkSurvivalAscended);

        Assert.Contains(ase, e => e.GameType == "Both");
        Assert.Contains(ase, e => e.GameType == "ASE");
        Assert.DoesNotContain(ase, e => e.GameType == "ASA");
        Assert.Contains(asa, e => e.GameType == "ASA");
        Assert.DoesNotContain(asa, e => e.GameType == "ASE");
        Assert.Contains(aseCrates, c => c.GameType == "Both");
        Assert.Contains(aseCrates, c => c.GameType == "ASE");
        Assert.DoesNotContain(aseCrates, c => c.GameType == "ASA");
        Assert.Contains(asaCrates, c => c.GameType == "ASA");
        Assert.DoesNotContain(asaCrates, c => c.GameType == "ASE");
    }
}
