/*
 * Adds Galdr Table recipes that turn Black Metal and Eitr into Iron, Copper or Tin and, if
 * enabled, lets the Blast Furnace smelt IronScrap, CopperOre and TinOre. Awake builds the settings
 * first, since each later step reads them. The furnace conversions are requested through Jotunn's
 * ItemManager and checked again once items are registered, when any input still missing from the
 * furnace's Smelter is added to it directly. OnDestroy detaches that check.
 */
using System;
using System.Linq;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace AllTheOresMagic;

[BepInEx.BepInPlugin(PluginGuid, PluginName, PluginVersion)]
[BepInEx.BepInDependency(Jotunn.Main.ModGuid)]
public sealed class AllTheOresMagicPlugin : BepInEx.BaseUnityPlugin
{
    public const string PluginGuid = "com.alltheores.magic.valheim";
    public const string PluginName = "AllTheOres (Magic)";
    public const string PluginVersion = "1.0.1";

    /// <summary>
    /// Input and output prefab names, shared by the Jotunn registration and the later check so both
    /// work from one list.
    /// </summary>
    private static readonly (string Input, string Output)[] BlastFurnaceRecipes =
    {
        ("IronScrap", "Iron"),
        ("CopperOre", "Copper"),
        ("TinOre", "Tin")
    };

    /// <summary>
    /// Assigned at the top of Awake, so every method called from Awake or later finds it set.
    /// </summary>
    private AllTheOresMagicSettings settings = null!;

    private void Awake()
    {
        settings = new AllTheOresMagicSettings(Config);

        if (settings.EnableGaldrTableRecipes.Value)
        {
            AddGaldrTableRecipes();
        }
        else
        {
            Logger.LogInfo("Galdr Table recipes are disabled in the config.");
        }

        if (settings.EnableBlastFurnaceCompatibility.Value)
        {
            Logger.LogInfo("Blast Furnace compatibility enabled: IronScrap, CopperOre and TinOre.");
            AddBlastFurnaceConversions();
            // Removing the handler before adding it keeps it attached at most once, even if Awake
            // runs again on the same instance.
            ItemManager.OnItemsRegistered -= VerifyBlastFurnaceConversions;
            ItemManager.OnItemsRegistered += VerifyBlastFurnaceConversions;
        }
        else
        {
            Logger.LogInfo("Blast Furnace compatibility is disabled in the config.");
        }

        Logger.LogInfo($"{PluginName} {PluginVersion} loaded.");
    }

    private void OnDestroy()
    {
        ItemManager.OnItemsRegistered -= VerifyBlastFurnaceConversions;
    }

    private void AddGaldrTableRecipes()
    {
        AddRecipe("Iron", "BlackMetalToIron", settings.BlackMetalToIronCost.Value, settings.RefinedEitrToIronCost.Value, settings.IronOutputAmount.Value);
        AddRecipe("Copper", "BlackMetalToCopper", settings.BlackMetalToCopperCost.Value, settings.RefinedEitrToCopperCost.Value, settings.CopperOutputAmount.Value);
        AddRecipe("Tin", "BlackMetalToTin", settings.BlackMetalToTinCost.Value, settings.RefinedEitrToTinCost.Value, settings.TinOutputAmount.Value);
    }

    /// <summary>
    /// The clamps keep every amount at 1 or more, so 0 in the config gives a recipe of 1 Black
    /// Metal and 1 Eitr for 1 metal. The success log prints the values as passed in, not as
    /// clamped.
    /// </summary>
    private void AddRecipe(string outputItem, string recipeId, int blackMetalCost, int refinedEitrCost, int outputAmount)
    {
        var recipeConfig = new RecipeConfig
        {
            Name = "AllTheOresMagic_" + recipeId,
            Item = outputItem,
            Amount = Math.Max(1, outputAmount),
            Enabled = true,
            CraftingStation = CraftingStations.GaldrTable,
            MinStationLevel = 1
        };
        recipeConfig.AddRequirement("BlackMetal", Math.Max(1, blackMetalCost), 0);
        recipeConfig.AddRequirement("Eitr", Math.Max(1, refinedEitrCost), 0);

        // A false result logs a warning and leaves the other recipes to go on.
        if (ItemManager.Instance.AddRecipe(new CustomRecipe(recipeConfig)))
        {
            Logger.LogInfo($"Added Galdr Table recipe: {blackMetalCost} Black Metal + {refinedEitrCost} Refined Eitr -> {outputAmount} {outputItem}.");
        }
        else
        {
            Logger.LogWarning($"Could not add Galdr Table recipe for {outputItem}.");
        }
    }

    private void AddBlastFurnaceConversions()
    {
        foreach (var recipe in BlastFurnaceRecipes)
        {
            AddBlastFurnaceConversion(recipe.Input, recipe.Output);
        }
    }

    private void AddBlastFurnaceConversion(string inputItem, string outputItem)
    {
        var conversionConfig = new SmelterConversionConfig
        {
            Station = "blastfurnace",
            FromItem = inputItem,
            ToItem = outputItem
        };

        // A failed registration only logs a warning; VerifyBlastFurnaceConversions can still add
        // the pair once items are registered.
        if (ItemManager.Instance.AddItemConversion(new CustomItemConversion(conversionConfig)))
        {
            Logger.LogInfo($"Added Blast Furnace conversion: {inputItem} -> {outputItem}.");
        }
        else
        {
            Logger.LogWarning($"Could not add Blast Furnace conversion: {inputItem} -> {outputItem}.");
        }
    }

    /// <summary>
    /// Runs on ItemManager.OnItemsRegistered and edits the prefab's Smelter in place. With no
    /// Smelter it logs an error and adds nothing.
    /// </summary>
    private void VerifyBlastFurnaceConversions()
    {
        var blastFurnace = PrefabManager.Instance.GetPrefab("blastfurnace")?.GetComponent<Smelter>();
        if (blastFurnace == null)
        {
            Logger.LogError("Could not find the vanilla blastfurnace Smelter component.");
            return;
        }

        foreach (var (inputItem, outputItem) in BlastFurnaceRecipes)
        {
            // Matches on the input's game object name and skips entries whose m_from is null, so a
            // pair already added through Jotunn or by the base game is never added twice.
            var alreadyPresent = blastFurnace.m_conversion.Any(conversion =>
                conversion.m_from != null && conversion.m_from.gameObject.name == inputItem);
            if (alreadyPresent) continue;

            var inputDrop = PrefabManager.Instance.GetPrefab(inputItem)?.GetComponent<ItemDrop>();
            var outputDrop = PrefabManager.Instance.GetPrefab(outputItem)?.GetComponent<ItemDrop>();

            // Each pair is resolved on its own, so one missing prefab skips only that pair.
            if (inputDrop == null || outputDrop == null)
            {
                Logger.LogError($"Could not resolve vanilla Blast Furnace assets: {inputItem} -> {outputItem}.");
                continue;
            }

            blastFurnace.m_conversion.Add(new Smelter.ItemConversion
            {
                m_from = inputDrop,
                m_to = outputDrop
            });
            Logger.LogInfo($"Verified Blast Furnace conversion: {inputItem} -> {outputItem}.");
        }
    }
}
