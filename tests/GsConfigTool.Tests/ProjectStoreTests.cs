/*
 * Tests DatabaseService against a fresh SQLite-style file for each test: the constructor points
 * AppDbContext.DatabasePath at a new folder under the temp directory before any service is
 * created, so tests share no data. Each test calls InitializeAsync before it saves, lists, loads
 * or deletes projects.
 */
using System.Text.Json;
using GsConfigTool.Data;
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.Tests;

public class ProjectStoreTests
{
    public ProjectStoreTests()
    {
        // xUnit builds a new class instance per test, so each test gets its own GUID folder and
        // database file.
        AppDbContext.DatabasePath = Path.Combine(Path.GetTempPath(), "GsConfigToolTests", Guid.NewGuid().ToString("N"), "projects.db");
    }

    [Fact]
    public async Task Projects_AreSavedListedUpdatedAndDeleted()
    {
        var db = new DatabaseService();
        await db.InitializeAsync();

        var ark = await db.SaveProjectAsync(new ServerProject { Name = "Insel", Game = GameType.ArkSurvivalEvolved });
        var pal = await db.SaveProjectAsync(new ServerProject { Name = "Pal", Game = GameType.Palworld });
        Assert.NotEqual(0, ark.Id);
        // The expected order puts the most recently saved project first: Pal before Insel here,
        // then Insel 2 before Pal once it has been saved again.
        Assert.Equal(["Pal", "Insel"], (await db.GetAllProjectsAsync()).Select(p => p.Name));

        ark.Name = "Insel 2";
        await db.SaveProjectAsync(ark);
        Assert.Equal(["Insel 2", "Pal"], (await db.GetAllProjectsAsync()).Select(p => p.Name));
        Assert.Equal(GameType.ArkSurvivalEvolved, (await db.GetProjectAsync(ark.Id))!.Game);

        await db.DeleteProjectAsync(pal.Id);
        Assert.Null(await db.GetProjectAsync(pal.Id));
        Assert.Single(await db.GetAllProjectsAsync());
    }

    [Fact]
    public async Task ArkSettings_SurviveConfigJson()
    {
        var db = new DatabaseService();
        await db.InitializeAsync();
        var settings = new ArkServerSettings { ServerName = "Loot", UseCustomPerLevelStats = true };
        settings.PerLevelStats.DinoWild[3] = 2f;
        settings.Cluster.ClusterID = "c1";
        settings.LootDropOverrides.Add(new LootDropOverride
        {
            SupplyCrateClassString = "SupplyCrate_Level60_C",
            ItemSets = { new LootItemSet { Items = { new LootItem { ItemClassString = "PrimalItem_WeaponRifle_C", MaxQuality = 10f } } } }
        });

        // The settings are stored only as a JSON string in ConfigJson and rebuilt by deserializing
        // it.
        var saved = await db.SaveProjectAsync(new ServerProject { Name = "Loot", ConfigJson = JsonSerializer.Serialize(settings) });
        var loaded = JsonSerializer.Deserialize<ArkServerSettings>((await db.GetProjectAsync(saved.Id))!.ConfigJson)!;

        // Tuple equality compares both generated files, so anything lost in the JSON round trip,
        // such as the curve, cluster or loot values, would show as a difference.
        Assert.Equal(ArkConfigGeneratorService.Generate(settings), ArkConfigGeneratorService.Generate(loaded));
        Assert.Equal(10f, loaded.LootDropOverrides[0].ItemSets[0].Items[0].MaxQuality);
    }
}
