/*
 * Turns one ArkServerSettings object into the text of two INI-style files, returned together by
 * Generate as the gameIni and gameUserSettings strings. Each builder fills its own StringBuilder
 * in a fixed order and shares no state with the other, so the two strings can be built in either
 * order. Floats always go through F and booleans through B, so the output does not depend on the
 * machine's locale. Override lists become nested, parenthesised values, with a comma written only
 * before the second and later items.
 */
using System.Text;
using System.Globalization;
using GsConfigTool.Models;

namespace GsConfigTool.Services;

public static class ArkConfigGeneratorService
{
    /// <summary>
    /// Always prints six decimal places using the invariant culture, so the decimal separator is a
    /// period on any machine locale. For example, 1.5f becomes "1.500000", 0.1f becomes "0.100000"
    /// and -2f becomes "-2.000000".
    /// </summary>
    private static string F(float val) => val.ToString("0.000000", CultureInfo.InvariantCulture);

    /// <summary>
    /// Neither builder reads the other's output; each string is computed from the settings object
    /// alone.
    /// </summary>
    public static (string gameIni, string gameUserSettings) Generate(ArkServerSettings s)
    {
        return (BuildGameIni(s), BuildGameUserSettings(s));
    }

    /// <summary>
    /// Every line goes under the one section header written first. If all collections are empty and
    /// every flag is off, the result is just that header line.
    /// </summary>
    private static string BuildGameIni(ArkServerSettings s)
    {
        var sb = new StringBuilder();

        sb.AppendLine("[/script/shootergame.shootergamemode]");

        // Only the true case is written; when the flag is false the key is left out entirely
        // rather than written as False.
        if (s.UnlockAllEngrams)
            sb.AppendLine("bAutoUnlockAllEngrams=True");

        // EngramEntries
        foreach (var e in s.EngramOverrides)
        {
            // Opens the entry without closing it, so the optional fields below can be appended
            // before the closing parenthesis. EngramHidden is always present.
            sb.Append($"OverrideNamedEngramEntries=(EngramClassName=\"{e.EngramClassName}\",EngramHidden={(e.Hidden ? "True" : "False")}");
            // A negative value means "leave unset" and drops the field. For example, -1 is
            // omitted, while 0 is written as EngramPointsCost=0.
            if (e.EngramPointsCost >= 0) sb.Append($",EngramPointsCost={e.EngramPointsCost}");
            if (e.EngramLevelRequirement >= 0) sb.Append($",EngramLevelRequirement={e.EngramLevelRequirement}");
            if (e.RemoveEngramPreReq) sb.Append(",RemoveEngramPreReq=True");
            sb.AppendLine(")");
        }

        // CreatureMultipliers
        foreach (var cm in s.CreatureMultipliers)
        {
            // A disabled entry emits none of its three lines.
            if (cm.Disabled) continue;
            sb.AppendLine($"DinoClassDamageMultipliers=(ClassName=\"{cm.DinoClassName}\",Multiplier={F(cm.DinoDamageMultiplier)})");
            sb.AppendLine($"DinoClassResistanceMultipliers=(ClassName=\"{cm.DinoClassName}\",Multiplier={F(cm.DinoResistanceMultiplier)})");
            // The tamed damage line reuses DinoDamageMultiplier, so it always carries the same
            // number as the wild damage line above it.
            sb.AppendLine($"TamedDinoClassDamageMultipliers=(ClassName=\"{cm.DinoClassName}\",Multiplier={F(cm.DinoDamageMultiplier)})");
        }

        // PerLevelStatsMultiplier (only emit when the custom curves are active)
        if (s.UseCustomPerLevelStats)
        {
            var stats = s.PerLevelStats;
            // The loop bound comes from StatNames, and the five arrays are indexed by the same i,
            // so each must have at least that many elements or indexing throws. With 12 names,
            // this writes 60 lines.
            for (int i = 0; i < PerLevelStats.StatNames.Length; i++)
            {
                sb.AppendLine($"PerLevelStatsMultiplier_Player[{i}]={F(stats.Player[i])}");
                sb.AppendLine($"PerLevelStatsMultiplier_DinoWild[{i}]={F(stats.DinoWild[i])}");
                sb.AppendLine($"PerLevelStatsMultiplier_DinoTamed[{i}]={F(stats.DinoTamed[i])}");
                sb.AppendLine($"PerLevelStatsMultiplier_DinoTamed_Add[{i}]={F(stats.DinoTamedAdd[i])}");
                sb.AppendLine($"PerLevelStatsMultiplier_DinoTamed_Affinity[{i}]={F(stats.DinoTamedAffinity[i])}");
            }
        }

        // HarvestAmountMultiplier
        foreach (var hm in s.HarvestMultipliers)
            sb.AppendLine($"HarvestResourceItemAmountClassMultipliers=(ClassName=\"{hm.ClassName}\",Multiplier={F(hm.Multiplier)})");

        // StackSize
        foreach (var st in s.StackSizeOverrides)
            sb.AppendLine($"ConfigOverrideItemMaxQuantity=(ItemClassString=\"{st.ItemClassString}\",Quantity=(MaxItemQuantity={st.MaxItemQuantity},bIgnoreMultiplier={B(st.bIgnoreMultiplier)}))");

        // SpawnSettings
        foreach (var spawn in s.SpawnOverrides)
        {
            // The container override opens two parentheses here, its own and NPCSpawnEntries'. The
            // closing call after the loop shuts both and always writes NPCSpawnLimits as empty.
            sb.Append($"NPCSpawnEntriesContainerClassOverrides=(ContainerClassString=\"{spawn.NPCSpawnEntriesContainerClassString}\",bAddToExistingSet={B(spawn.bAddToExistingSet)},NPCSpawnEntries=(");
            for (int ei = 0; ei < spawn.Entries.Count; ei++)
            {
                var entry = spawn.Entries[ei];
                // The comma goes only before the second and later entries, so there is no trailing
                // comma. An empty Entries list yields NPCSpawnEntries=().
                if (ei > 0) sb.Append(",");
                sb.Append($"(AnEntryName=\"{entry.AnEntryName}\",EntryWeight={F(entry.EntryWeight)},NPCsToSpawn=(");
                // Class names and their chances are written as two parallel lists from the same
                // NPCsToSpawn list in the same order, so position k in one matches position k in
                // the other. For example, NPCs A at 0.7 and B at 0.3 give
                // NPCsToSpawn=("A","B"),NPCsToSpawnPercentageChance=(0.700000,0.300000).
                for (int ni = 0; ni < entry.NPCsToSpawn.Count; ni++)
                {
                    var npc = entry.NPCsToSpawn[ni];
                    if (ni > 0) sb.Append(",");
                    sb.Append($"\"{npc.NPCClass}\"");
                }
                // Closes the class-name list and opens the chance list inside the same entry.
                sb.Append("),NPCsToSpawnPercentageChance=(");
                for (int pi = 0; pi < entry.NPCsToSpawn.Count; pi++)
                {
                    if (pi > 0) sb.Append(",");
                    sb.Append(F(entry.NPCsToSpawn[pi].SpawnPercentageChance));
                }
                // Closes the chance list and then the entry itself.
                sb.Append("))");
            }
            sb.AppendLine("),NPCSpawnLimits=())");
        }

        // LootDrops
        foreach (var loot in s.LootDropOverrides)
        {
            // The crate override is assembled across several Append calls. Nothing ends the line
            // until the item sets are written.
            sb.Append($"ConfigOverrideSupplyCrateItems=(SupplyCrateClassString=\"{loot.SupplyCrateClassString}\"");
            sb.Append($",MinQualityMultiplier={F(loot.MinQualityMultiplier)},MaxQualityMultiplier={F(loot.MaxQualityMultiplier)}");
            sb.Append($",bNoRepeats={B(loot.bNoRepeats)},bSetsRandomWithoutReplacement={B(loot.bSetsRandomWithoutReplacement)}");
            // NumItemSetsPower is a fixed literal, not a setting, and is written as "1.0" rather
            // than through F.
            sb.Append($",bAppendItemSets={B(loot.bAppendItemSets)},NumItemSetsPower=1.0,ItemSets=(");
            for (int ii = 0; ii < loot.ItemSets.Count; ii++)
            {
                var iset = loot.ItemSets[ii];
                if (ii > 0) sb.Append(",");
                // Counts go through F like the other numbers, so a MinNumItems of 2 is written as
                // 2.000000. Each set opens its own parenthesis plus the ItemEntries list, and both
                // are closed together after the items.
                sb.Append($"(MinNumItems={F(iset.MinNumItems)},MaxNumItems={F(iset.MaxNumItems)},NumItemsPower={F(iset.NumItemsPower)},SetWeight={F(iset.SetWeight)},bItemsRandomWithoutReplacement={B(iset.bItemsRandomWithoutReplacement)},ItemEntries=(");
                for (int lii = 0; lii < iset.Items.Count; lii++)
                {
                    var li = iset.Items[lii];
                    // Same comma-before-all-but-the-first rule as the other lists; an item set
                    // with no items yields ItemEntries=().
                    if (lii > 0) sb.Append(",");
                    // Each item's single class string is wrapped in its own one-element
                    // ItemClassStrings list.
                    sb.Append($"(ItemClassStrings=(\"{li.ItemClassString}\"),MinQuantity={F(li.MinQuantity)},MaxQuantity={F(li.MaxQuantity)},MinQuality={F(li.MinQuality)},MaxQuality={F(li.MaxQuality)},bForceBlueprint={B(li.bForceBlueprint)},ItemWeight={F(li.ItemWeight)},ChanceToBeBlueprint={F(li.ChanceToBeBlueprint)})");
                }
                sb.Append("))");
            }
            sb.AppendLine(")");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes the main [ServerSettings] block, then SessionSettings and GameSession, then the
    /// optional mod, cluster and RCON blocks. The cluster and RCON blocks each repeat the
    /// [ServerSettings] header, so that header can appear up to three times in one output.
    /// </summary>
    private static string BuildGameUserSettings(ArkServerSettings s)
    {
        var sb = new StringBuilder();

        sb.AppendLine("[ServerSettings]");
        sb.AppendLine($"ServerCrosshair={B(s.CrosshairEnabled)}");
        sb.AppendLine($"MapPlayerLocation={B(s.MapPlayerLocation)}");
        sb.AppendLine($"ServerHardcore={B(s.ServerHardcore)}");
        sb.AppendLine($"ServerPVE={B(s.PvE)}");
        sb.AppendLine($"PreventOfflinePvP={B(s.PreventOfflinePvP)}");
        sb.AppendLine($"PreventTribeAlliances={B(s.PreventTribeAlliances)}");
        sb.AppendLine($"AllowThirdPersonPlayer={B(s.AllowThirdPersonPlayer)}");
        sb.AppendLine($"KickIdlePlayersPeriod={F(s.KickIdlePlayersPeriod)}");
        sb.AppendLine($"DifficultyOffset={F(s.DifficultyOffset)}");
        sb.AppendLine($"OverrideOfficialDifficulty={F(s.OverrideOfficialDifficulty)}");
        // The join password is written only when it has a non-whitespace character. The admin
        // password below is always written, and a null value interpolates as an empty string,
        // giving "ServerAdminPassword=".
        if (!string.IsNullOrWhiteSpace(s.ServerPassword))
            sb.AppendLine($"ServerPassword={s.ServerPassword}");
        sb.AppendLine($"ServerAdminPassword={s.AdminPassword}");

        sb.AppendLine($"XPMultiplier={F(s.XPMultiplier)}");
        sb.AppendLine($"TamingSpeedMultiplier={F(s.TamingSpeedMultiplier)}");
        sb.AppendLine($"HarvestAmountMultiplier={F(s.HarvestAmountMultiplier)}");
        sb.AppendLine($"HarvestHealthMultiplier={F(s.HarvestHealthMultiplier)}");
        sb.AppendLine($"ResourcesRespawnPeriodMultiplier={F(s.ResourcesRespawnPeriodMultiplier)}");

        sb.AppendLine($"DayCycleSpeedScale={F(s.DayCycleSpeedScale)}");
        sb.AppendLine($"DayTimeSpeedScale={F(s.DayTimeSpeedScale)}");
        sb.AppendLine($"NightTimeSpeedScale={F(s.NightTimeSpeedScale)}");

        sb.AppendLine($"MatingIntervalMultiplier={F(s.MatingIntervalMultiplier)}");
        sb.AppendLine($"MatingSpeedMultiplier={F(s.MatingSpeedMultiplier)}");
        sb.AppendLine($"EggHatchSpeedMultiplier={F(s.EggHatchSpeedMultiplier)}");
        sb.AppendLine($"BabyMatureSpeedMultiplier={F(s.BabyMatureSpeedMultiplier)}");
        sb.AppendLine($"BabyFoodConsumptionSpeedMultiplier={F(s.BabyFoodConsumptionSpeedMultiplier)}");
        sb.AppendLine($"BabyCuddleIntervalMultiplier={F(s.BabyCuddleIntervalMultiplier)}");
        sb.AppendLine($"BabyImprintAmountMultiplier={F(s.BabyImprintAmountMultiplier)}");
        sb.AppendLine($"BabyImprintingStatScaleMultiplier={F(s.BabyImprintingStatScaleMultiplier)}");
        sb.AppendLine($"LayEggIntervalMultiplier={F(s.LayEggIntervalMultiplier)}");

        sb.AppendLine($"PlayerDamageMultiplier={F(s.PlayerDamageMultiplier)}");
        sb.AppendLine($"PlayerResistanceMultiplier={F(s.PlayerResistanceMultiplier)}");
        sb.AppendLine($"PlayerWaterDrainMultiplier={F(s.PlayerWaterDrainMultiplier)}");
        sb.AppendLine($"PlayerFoodDrainMultiplier={F(s.PlayerFoodDrainMultiplier)}");
        sb.AppendLine($"PlayerStaminaDrainMultiplier={F(s.PlayerStaminaDrainMultiplier)}");
        sb.AppendLine($"PlayerHealthRecoveryMultiplier={F(s.PlayerHealthRecoveryMultiplier)}");
        sb.AppendLine($"PlayerHarvestingDamageMultiplier={F(s.PlayerHarvestingDamageMultiplier)}");
        sb.AppendLine($"PlayerTurretDamageMultiplier={F(s.PlayerTurretDamageMultiplier)}");

        sb.AppendLine($"DinoDamageMultiplier={F(s.DinoDamageMultiplier)}");
        sb.AppendLine($"DinoResistanceMultiplier={F(s.DinoResistanceMultiplier)}");
        sb.AppendLine($"TamedDinoDamageMultiplier={F(s.TamedDinoDamageMultiplier)}");
        sb.AppendLine($"TamedDinoResistanceMultiplier={F(s.TamedDinoResistanceMultiplier)}");
        sb.AppendLine($"DinoHarvestingDamageMultiplier={F(s.DinoHarvestingDamageMultiplier)}");
        sb.AppendLine($"DinoTurretDamageMultiplier={F(s.DinoTurretDamageMultiplier)}");

        sb.AppendLine($"MaxTamedDinos={s.MaxTamedDinos}");
        sb.AppendLine($"MaxPersonalTamedDinos={s.MaxPersonalTamedDinos}");

        sb.AppendLine($"DisableStructureDecayPvE={B(s.DisableStructureDecayPvE)}");
        sb.AppendLine($"StructureResistanceMultiplier={F(s.StructureResistanceMultiplier)}");
        sb.AppendLine($"StructureDamageRepairCooldown={F(s.StructureDamageRepairCooldown)}");
        sb.AppendLine($"PerPlatformMaxStructuresMultiplier={F(s.PerPlatformMaxStructuresMultiplier)}");
        sb.AppendLine($"bAllowFlyerCarryPvE={B(s.AllowFlyerCarryPvE)}");

        sb.AppendLine($"MaxNumberOfPlayersInTribe={s.MaxNumberOfPlayersInTribe}");
        sb.AppendLine($"MaxAlliancesPerTribe={s.MaxAlliancesPerTribe}");
        sb.AppendLine($"MaxTribesPerAlliance={s.MaxTribesPerAlliance}");

        sb.AppendLine($"GlobalSpoilingTimeMultiplier={F(s.GlobalSpoilingTimeMultiplier)}");
        sb.AppendLine($"GlobalItemDecompositionTimeMultiplier={F(s.GlobalItemDecompositionTimeMultiplier)}");
        sb.AppendLine($"GlobalCorpseDecompositionTimeMultiplier={F(s.GlobalCorpseDecompositionTimeMultiplier)}");
        sb.AppendLine($"CropGrowthSpeedMultiplier={F(s.CropGrowthSpeedMultiplier)}");
        sb.AppendLine($"FuelConsumptionIntervalMultiplier={F(s.FuelConsumptionIntervalMultiplier)}");
        sb.AppendLine($"CustomRecipeEffectivenessMultiplier={F(s.CustomRecipeEffectivenessMultiplier)}");
        sb.AppendLine($"CustomRecipeSkillMultiplier={F(s.CustomRecipeSkillMultiplier)}");
        sb.AppendLine($"PassiveTameFoodConsumptionMultiplier={F(s.PassiveTameFoodConsumptionMultiplier)}");

        // Zero or negative caps are treated as unset and omitted, so the default of 0 writes
        // nothing. A positive value is written as a plain number, not through F.
        if (s.OverrideMaxExperiencePointsPlayer > 0)
            sb.AppendLine($"OverrideMaxExperiencePointsPlayer={s.OverrideMaxExperiencePointsPlayer}");
        if (s.OverrideMaxExperiencePointsDino > 0)
            sb.AppendLine($"OverrideMaxExperiencePointsDino={s.OverrideMaxExperiencePointsDino}");

        // A blank line separates each section from the one before it.
        sb.AppendLine();
        sb.AppendLine("[SessionSettings]");
        // Server name, player count and port are copied verbatim with no quoting.
        sb.AppendLine($"SessionName={s.ServerName}");
        sb.AppendLine($"MaxPlayers={s.MaxPlayers}");
        sb.AppendLine($"QueryPort={s.QueryPort}");

        sb.AppendLine();
        sb.AppendLine("[/Script/Engine.GameSession]");
        // MaxPlayers appears twice, in SessionSettings and here, both from the same setting.
        sb.AppendLine($"MaxPlayers={s.MaxPlayers}");

        // The mod block appears only when ActiveMods has non-whitespace text, and that string is
        // copied verbatim as the ModIDs value.
        if (!string.IsNullOrWhiteSpace(s.ActiveMods))
        {
            sb.AppendLine();
            sb.AppendLine("[ModInstaller]");
            sb.AppendLine($"ModIDs={s.ActiveMods}");
        }

        var cluster = s.Cluster;
        // The cluster block depends only on ClusterID being non-blank; the other cluster fields
        // are ignored without it. s.Cluster itself must be non-null, since ClusterID is read from
        // it.
        if (!string.IsNullOrWhiteSpace(cluster.ClusterID))
        {
            sb.AppendLine();
            sb.AppendLine("[ServerSettings]");
            sb.AppendLine($"ClusterID={cluster.ClusterID}");
            // As with the server password, a blank cluster password is omitted rather than written
            // empty.
            if (!string.IsNullOrWhiteSpace(cluster.ClusterPassword))
                sb.AppendLine($"ClusterPassword={cluster.ClusterPassword}");
            sb.AppendLine($"PreventDownloadSurvivors={B(cluster.PreventDownloadSurvivors)}");
            sb.AppendLine($"PreventDownloadItems={B(cluster.PreventDownloadItems)}");
            sb.AppendLine($"PreventDownloadDinos={B(cluster.PreventDownloadDinos)}");
            sb.AppendLine($"PreventUploadSurvivors={B(cluster.PreventUploadSurvivors)}");
            sb.AppendLine($"PreventUploadItems={B(cluster.PreventUploadItems)}");
            sb.AppendLine($"PreventUploadDinos={B(cluster.PreventUploadDinos)}");
            sb.AppendLine($"NoTributeDownloads={B(cluster.NoTributeDownloads)}");
            sb.AppendLine($"TributeItemExpirationSeconds={cluster.TributeItemExpirationSeconds}");
            sb.AppendLine($"TributeDinoExpirationSeconds={cluster.TributeDinoExpirationSeconds}");
            sb.AppendLine($"TributeCharacterExpirationSeconds={cluster.TributeCharacterExpirationSeconds}");
            sb.AppendLine($"bAllowUnlimitedRespecs={B(cluster.bAllowUnlimitedRespecs)}");
            sb.AppendLine($"MaxTribeLogs={cluster.MaxTribeLogs}");
        }

        // The RCON block is written only when RCON is enabled, so RCONEnabled is always written as
        // True; when disabled, no RCON keys appear at all. s.RCON must be non-null.
        if (s.RCON.RCONEnabled)
        {
            sb.AppendLine();
            sb.AppendLine("[ServerSettings]");
            sb.AppendLine($"RCONEnabled={B(s.RCON.RCONEnabled)}");
            sb.AppendLine($"RCONPort={s.RCON.RCONPort}");
            sb.AppendLine($"RCONServerGameLogBuffer={s.RCON.RCONServerGameLogBuffer}");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Every boolean key goes through this helper, so each is written as the word True or False.
    /// </summary>
    private static string B(bool val) => val ? "True" : "False";
}
