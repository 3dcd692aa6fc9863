/*
 * Tests PalworldConfigGeneratorService.Generate, which writes a section header and a single
 * OptionSettings=(...) line, and ConfigImportService.ImportPalworld, which reads that text back
 * into PalworldServerSettings. Strings are expected in quotes with inner quotes backslash-escaped,
 * and floats with six decimals.
 */
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.Tests;

public class PalworldConfigTests
{
    [Fact]
    public void Generate_WritesOneOptionSettingsLine()
    {
        var s = new PalworldServerSettings { ServerName = "Pal \"Insel\"", ExpRate = 2f, bIsPvP = true, ServerPlayerMaxNum = 1, RCONPort = 25576, PlayerStomachDecreaseRate = 0.5f, DropItemAliveForPlayerTime = 2f };

        // Removing empty entries and trimming means trailing newlines or carriage returns don't
        // change the count of two lines.
        var lines = PalworldConfigGeneratorService.Generate(s).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        Assert.Equal("[/Script/Pal.PalGameWorldSettings]", lines[0]);
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("OptionSettings=(Difficulty=None,", lines[1]);
        Assert.EndsWith(")", lines[1]);
        Assert.Contains(",ExpRate=2.000000,", lines[1]);
        Assert.Contains(",bIsPvP=True,", lines[1]);
        Assert.Contains(",bIsMultiplay=False,", lines[1]);
        // The quotes inside "Pal \"Insel\"" come out escaped as \" within the quoted value.
        Assert.Contains(",ServerName=\"Pal \\\"Insel\\\"\",", lines[1]);
        Assert.Contains(",RCONPort=25576,", lines[1]);
        // Some keys differ from the property names: PlayerStomachDecreaseRate is written as
        // PlayerStomachDecreaceRate and DropItemAliveForPlayerTime as DropItemAliveMaxHours.
        Assert.Contains(",PlayerStomachDecreaceRate=0.500000,", lines[1]);
        Assert.Contains(",DropItemAliveMaxHours=2.000000,", lines[1]);
    }

    [Fact]
    public void ImportPalworld_ReadsBackGeneratedFile()
    {
        var s = new PalworldServerSettings
        {
            Difficulty = "Difficult", DeathPenalty = "Item", ExpRate = 3.5f, PalCaptureRate = 2f, bIsPvP = true,
            bUseAuth = false, ServerName = "Pal \"Insel\", Nord", ServerDescription = "Bauen, Kämpfen", AdminPassword = "admin", PublicPort = 8212,
            ServerPlayerMaxNum = 16, RCONEnabled = true, BaseCampWorkerMaxNum = 20
        };

        // Converting to CRLF checks that import copes with Windows line endings.
        var imported = ConfigImportService.ImportPalworld(PalworldConfigGeneratorService.Generate(s).Replace("\n", "\r\n"));

        Assert.Equal("Difficult", imported.Difficulty);
        Assert.Equal("Item", imported.DeathPenalty);
        Assert.Equal(3.5f, imported.ExpRate);
        Assert.Equal(2f, imported.PalCaptureRate);
        Assert.True(imported.bIsPvP);
        Assert.False(imported.bUseAuth);
        // Commas and escaped quotes inside a quoted value must not split it into separate fields.
        Assert.Equal("Pal \"Insel\", Nord", imported.ServerName);
        Assert.Equal("Bauen, Kämpfen", imported.ServerDescription);
        Assert.Equal("admin", imported.AdminPassword);
        Assert.Equal(8212, imported.PublicPort);
        Assert.Equal(16, imported.ServerPlayerMaxNum);
        Assert.True(imported.RCONEnabled);
        Assert.Equal(20, imported.BaseCampWorkerMaxNum);
        // A value left at its default must also survive the round trip unchanged.
        Assert.Equal(s.BanListURL, imported.BanListURL);
    }

    [Fact]
    public void ImportPalworld_WithoutOptionSettingsGivesDefaults()
    {
        var imported = ConfigImportService.ImportPalworld("[/Script/Pal.PalGameWorldSettings]\n");

        // Comparing generated text instead of single fields means any default that import loses
        // shows up as a difference.
        Assert.Equal(PalworldConfigGeneratorService.Generate(new PalworldServerSettings()), PalworldConfigGeneratorService.Generate(imported));
    }

    [Fact]
    public void PalworldTemplate_ReachesGeneratedFile()
    {
        var template = TemplateService.GetPalworldTemplates().Single(t => t.Name == "PvP Competitive");

        var ini = PalworldConfigGeneratorService.Generate(template.PalSettings!);

        Assert.Contains(",bIsPvP=True,", ini);
        Assert.Contains(",DeathPenalty=ItemAndEquipment,", ini);
        Assert.Contains(",ExpRate=3.000000,", ini);
    }
}
