/*
 * Writes a PalworldServerSettings object as PalWorldSettings.ini text: a section header line, then
 * one OptionSettings=(...) line. That line holds each listed option as key=value, joined by
 * commas. Three formatters shape the values so that ConfigImportService.ImportPalworld can read
 * them back: F for floats, B for booleans and Q for quoted strings. Generate only reads the
 * settings object and builds a new string.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using GsConfigTool.Models;

namespace GsConfigTool.Services;

/// <summary>
/// Generates PalWorldSettings.ini content from a PalworldServerSettings record.
/// Output format is OptionSettings=(...) single-line.
/// </summary>
public static class PalworldConfigGeneratorService
{
    // ── Formatting helpers ─────────────────────────────────────────────────

    private static string F(float val) => val.ToString("0.000000", CultureInfo.InvariantCulture);
    /// <summary>
    /// B writes True or False, the exact text ImportPalworld compares against. F above always
    /// writes six decimals with a dot, so 1.5f becomes 1.500000.
    /// </summary>
    private static string B(bool val)  => val ? "True" : "False";
    /// <summary>
    /// Backslashes are doubled before quotes are escaped; in the other order, the backslash added
    /// before each quote would itself be doubled. For example, My "Pal" becomes "My \"Pal\"".
    /// </summary>
    private static string Q(string val) => $"\"{val.Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";

    // ── Public API ─────────────────────────────────────────────────────────

    public static string Generate(PalworldServerSettings s)
    {
        var sb = new StringBuilder();
        sb.AppendLine("[/Script/Pal.PalGameWorldSettings]");
        sb.Append("OptionSettings=(");

        // The left-hand keys are literal text, and some differ from the property they read:
        // PlayerStomachDecreaceRate comes from PlayerStomachDecreaseRate, and
        // DropItemAliveMaxHours from DropItemAliveForPlayerTime. Difficulty, DeathPenalty and the
        // counts are written without quotes. bIsMultiplay is derived, so ServerPlayerMaxNum 32
        // gives True and 1 gives False, and DropItemMaxNum_UNKO is a fixed entry.
        var parts = new List<string>
        {
            $"Difficulty={s.Difficulty}",
            $"DayTimeSpeedRate={F(s.DayTimeSpeedRate)}",
            $"NightTimeSpeedRate={F(s.NightTimeSpeedRate)}",
            $"ExpRate={F(s.ExpRate)}",
            $"PalCaptureRate={F(s.PalCaptureRate)}",
            $"PalSpawnNumRate={F(s.PalSpawnNumRate)}",
            $"PalDamageRateAttack={F(s.PalDamageRateAttack)}",
            $"PalDamageRateDefense={F(s.PalDamageRateDefense)}",
            $"PlayerDamageRateAttack={F(s.PlayerDamageRateAttack)}",
            $"PlayerDamageRateDefense={F(s.PlayerDamageRateDefense)}",
            $"PlayerStomachDecreaceRate={F(s.PlayerStomachDecreaseRate)}",
            $"PlayerStaminaDecreaceRate={F(s.PlayerStaminaDecreaseRate)}",
            $"PlayerAutoHPRegeneRate={F(s.PlayerAutoHPRegeneRate)}",
            $"PlayerAutoHpRegeneRateInSleep={F(s.PlayerAutoHpRegeneRateInSleep)}",
            $"PalStomachDecreaceRate={F(s.PalStomachDecreaseRate)}",
            $"PalStaminaDecreaceRate={F(s.PalStaminaDecreaseRate)}",
            $"PalAutoHPRegeneRate={F(s.PalAutoHPRegeneRate)}",
            $"PalAutoHpRegeneRateInSleep={F(s.PalAutoHpRegeneRateInSleep)}",
            $"BuildObjectDamageRate={F(s.BuildObjectDamageRate)}",
            $"BuildObjectDeteriorationDamageRate={F(s.BuildObjectDeteriorationDamageRate)}",
            $"CollectionDropRate={F(s.CollectionDropRate)}",
            $"CollectionObjectHpRate={F(s.CollectionObjectHpRate)}",
            $"CollectionObjectRespawnSpeedRate={F(s.CollectionObjectRespawnSpeedRate)}",
            $"EnemyDropItemRate={F(s.EnemyDropItemRate)}",
            $"DeathPenalty={s.DeathPenalty}",
            $"bEnablePlayerToPlayerDamage={B(s.bEnablePlayerToPlayerDamage)}",
            $"bEnableFriendlyFire={B(s.bEnableFriendlyFire)}",
            $"bEnableInvaderEnemy={B(s.bEnableInvaderEnemy)}",
            $"bActiveUNKO={B(s.bActiveUNKO)}",
            $"bEnableAimAssistPad={B(s.bEnableAimAssistPad)}",
            $"bEnableAimAssistKeyboard={B(s.bEnableAimAssistKeyboard)}",
            $"DropItemMaxNum={s.DropItemMaxNum}",
            "DropItemMaxNum_UNKO=100",
            $"BaseCampMaxNum={s.BaseCampMaxNum}",
            $"BaseCampWorkerMaxNum={s.BaseCampWorkerMaxNum}",
            $"DropItemAliveMaxHours={F(s.DropItemAliveForPlayerTime)}",
            $"bIsMultiplay={B(s.ServerPlayerMaxNum > 1)}",
            $"bIsPvP={B(s.bIsPvP)}",
            $"bCanPickupOtherGuildDeathPenaltyDrop={B(s.bCanPickupOtherGuildDeathPenaltyDrop)}",
            $"bEnableNonLoginPenalty={B(s.bEnableNonLoginPenalty)}",
            $"bEnableFastTravel={B(s.bEnableFastTravel)}",
            $"bIsStartLocationSelectByMap={B(s.bIsStartLocationSelectByMap)}",
            $"bExistPlayerAfterLogout={B(s.bExistPlayerAfterLogout)}",
            $"bEnableDefenseOtherGuildPlayer={B(s.bEnableDefenseOtherGuildPlayer)}",
            $"CoopPlayerMaxNum={s.CoopPlayerMaxNum}",
            $"ServerPlayerMaxNum={s.ServerPlayerMaxNum}",
            $"ServerName={Q(s.ServerName)}",
            $"ServerDescription={Q(s.ServerDescription)}",
            $"AdminPassword={Q(s.AdminPassword)}",
            $"ServerPassword={Q(s.ServerPassword)}",
            $"PublicPort={s.PublicPort}",
            $"PublicIP={Q(s.PublicIP)}",
            $"RCONEnabled={B(s.RCONEnabled)}",
            $"RCONPort={s.RCONPort}",
            $"Region={Q(s.Region)}",
            $"bUseAuth={B(s.bUseAuth)}",
            $"BanListURL={Q(s.BanListURL)}",
        };

        // Pairs are separated by commas with no spaces. Quoted values may contain commas, because
        // the importer's splitter ignores commas inside quotes.
        sb.Append(string.Join(",", parts));
        // Closes the parenthesis and ends the line with Environment.NewLine.
        sb.AppendLine(")");

        return sb.ToString();
    }
}
