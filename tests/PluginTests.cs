/*
 * Checks the plugin against the stubs: galdr table recipes, values read and clamped from its
 * config file, and blast furnace conversions on item registration, including after unload. Load
 * resets the shared ItemManager lists and the config file, and each test destroys its plugin so
 * its handlers stop reacting to later RegisterItems calls. PrefabManager is never cleared, so each
 * test re-adds the prefabs it needs, replacing any with the same name.
 */
using System;
using System.IO;
using System.Linq;
using AllTheOresMagic;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// The path must match the one BaseUnityPlugin builds from the plugin's GUID; deleting it first
    /// means a null config gives pure defaults, since the stub writes bound values back to this
    /// file.
    /// </summary>
    private static AllTheOresMagicPlugin Load(string config = null)
    {
        ItemManager.Instance.Recipes.Clear();
        ItemManager.Instance.ItemConversions.Clear();
        var path = "BepInEx/config/com.alltheores.magic.valheim.cfg";
        Directory.CreateDirectory("BepInEx/config");
        File.Delete(path);
        if (config != null) File.WriteAllText(path, config);
        return new GameObject("plugin").AddComponent<AllTheOresMagicPlugin>();
    }

    private static T Prefab<T>(string name) where T : Component, new()
    {
        var prefab = new GameObject(name);
        PrefabManager.Instance.AddPrefab(prefab);
        return prefab.AddComponent<T>();
    }

    [Fact]
    public void RegistersThreeGaldrTableRecipesByDefault()
    {
        var plugin = Load();
        var recipes = ItemManager.Instance.Recipes.Select(r => r.Config).ToList();
        Assert.Equal(new[] { "Iron", "Copper", "Tin" }, recipes.Select(r => r.Item));
        Assert.All(recipes, r =>
        {
            Assert.Equal(("piece_magetable", 15), (r.CraftingStation, r.Amount));
            Assert.Equal(new[] { ("BlackMetal", 30, 0), ("Eitr", 1, 0) }, r.Requirements);
        });
        Assert.Empty(ItemManager.Instance.ItemConversions);
        UnityEngine.Object.Destroy(plugin);
    }

    [Fact]
    public void ReadsClampsAndSwitchesFromTheConfigFile()
    {
        // Expected: IronOutputAmount 0 is raised to 1, BlackMetalToCopperCost 5000 is lowered to
        // 999, the commented TinOutputAmount line is ignored so Tin keeps 15, and Tin's second
        // requirement becomes 4.
        var plugin = Load("[Galdr Table Recipes]\nIronOutputAmount = 0\nBlackMetalToCopperCost = 5000\n# TinOutputAmount = 2\nRefinedEitrToTinCost = 4\n");
        var recipes = ItemManager.Instance.Recipes.Select(r => r.Config).ToList();
        Assert.Equal(new[] { 1, 15, 15 }, recipes.Select(r => r.Amount));
        Assert.Equal(new[] { 30, 999, 30 }, recipes.Select(r => r.Requirements[0].Amount));
        Assert.Equal(new[] { 1, 1, 4 }, recipes.Select(r => r.Requirements[1].Amount));
        UnityEngine.Object.Destroy(plugin);

        plugin = Load("[General]\nEnableGaldrTableRecipes = false\n");
        Assert.Empty(ItemManager.Instance.Recipes);
        UnityEngine.Object.Destroy(plugin);
    }

    [Fact]
    public void AddsEachMissingBlastFurnaceConversionOnce()
    {
        var items = new[] { "IronScrap", "Iron", "CopperOre", "Copper", "BlackMetal" }.ToDictionary(n => n, Prefab<ItemDrop>);
        // TinOre exists here without an ItemDrop, and the test expects no TinOre conversion to
        // reach the smelter, though its config is still registered.
        PrefabManager.Instance.AddPrefab(new GameObject("TinOre"));
        var smelter = Prefab<Smelter>("blastfurnace");
        smelter.m_conversion.Add(new Smelter.ItemConversion { m_from = items["IronScrap"], m_to = items["BlackMetal"] });
        var plugin = Load("[General]\nEnableBlastFurnaceCompatibility = true\n");
        Assert.Equal(new[] { "blastfurnace:IronScrap>Iron", "blastfurnace:CopperOre>Copper", "blastfurnace:TinOre>Tin" },
            ItemManager.Instance.ItemConversions.Select(c => $"{c.Config.Station}:{c.Config.FromItem}>{c.Config.ToItem}"));

        // Registering twice checks that CopperOre>Copper lands only once; IronScrap>Iron is
        // expected to be left out where the furnace already converts IronScrap.
        ItemManager.Instance.RegisterItems();
        ItemManager.Instance.RegisterItems();
        Assert.Equal(new[] { "IronScrap>BlackMetal", "CopperOre>Copper" },
            smelter.m_conversion.Select(c => c.m_from.gameObject.name + ">" + c.m_to.gameObject.name));

        // This replaces the blastfurnace prefab with one that has no Smelter; the warning is
        // caught from Console, where the stub logger writes.
        PrefabManager.Instance.AddPrefab(new GameObject("blastfurnace"));
        var (console, log) = (Console.Out, new StringWriter());
        Console.SetOut(log);
        ItemManager.Instance.RegisterItems();
        Console.SetOut(console);
        Assert.Contains("Could not find the vanilla blastfurnace", log.ToString());
        UnityEngine.Object.Destroy(plugin);
    }

    [Fact]
    public void StopsCheckingTheBlastFurnaceOnceUnloaded()
    {
        foreach (var item in new[] { "IronScrap", "Iron", "CopperOre", "Copper", "TinOre", "Tin" }) Prefab<ItemDrop>(item);
        var smelter = Prefab<Smelter>("blastfurnace");
        // Destroy sends OnDestroy before RegisterItems fires, so the empty list shows the plugin
        // no longer acts on the event.
        UnityEngine.Object.Destroy(Load("[General]\nEnableBlastFurnaceCompatibility = true\n"));
        ItemManager.Instance.RegisterItems();
        Assert.Empty(smelter.m_conversion);
    }
}
