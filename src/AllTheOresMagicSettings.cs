/*
 * Binds the plugin's BepInEx config: two switches under General and, under Galdr Table Recipes, a
 * Black Metal cost, an Eitr cost and an output amount for each of Iron, Copper and Tin.
 */
using BepInEx.Configuration;

namespace AllTheOresMagic;

public sealed class AllTheOresMagicSettings
{
    /// <summary>
    /// Awake reads both switches once, so changing them has no effect until the plugin loads again.
    /// </summary>
    public readonly ConfigEntry<bool> EnableGaldrTableRecipes;
    public readonly ConfigEntry<bool> EnableBlastFurnaceCompatibility;

    /// <summary>
    /// Each metal has three entries, a Black Metal cost, an Eitr cost and an output amount, which
    /// AddGaldrTableRecipes passes to AddRecipe in that order.
    /// </summary>
    public readonly ConfigEntry<int> BlackMetalToIronCost;
    public readonly ConfigEntry<int> RefinedEitrToIronCost;
    public readonly ConfigEntry<int> IronOutputAmount;

    public readonly ConfigEntry<int> BlackMetalToCopperCost;
    public readonly ConfigEntry<int> RefinedEitrToCopperCost;
    public readonly ConfigEntry<int> CopperOutputAmount;

    public readonly ConfigEntry<int> BlackMetalToTinCost;
    public readonly ConfigEntry<int> RefinedEitrToTinCost;
    public readonly ConfigEntry<int> TinOutputAmount;

    /// <summary>
    /// Binds every entry at construction, so the values are read once, before Awake registers
    /// anything. The nine cost and yield defaults give 30 Black Metal and 1 Refined Eitr for 15 of
    /// each metal.
    /// </summary>
    public AllTheOresMagicSettings(ConfigFile config)
    {
        EnableGaldrTableRecipes = config.Bind("General", "EnableGaldrTableRecipes", true, "Enable Galdr Table recipes.");
        // Defaults to false, so the furnace conversions and their later check run only when a user
        // turns this on.
        EnableBlastFurnaceCompatibility = config.Bind("General", "EnableBlastFurnaceCompatibility", false, "Allows the Blast Furnace to smelt Iron Scrap, Copper Ore and Tin Ore.");

        BlackMetalToIronCost = BindAmount(config, "BlackMetalToIronCost", 30, "Black Metal for Iron.");
        RefinedEitrToIronCost = BindAmount(config, "RefinedEitrToIronCost", 1, "Refined Eitr for Iron.");
        IronOutputAmount = BindAmount(config, "IronOutputAmount", 15, "Iron output.");

        BlackMetalToCopperCost = BindAmount(config, "BlackMetalToCopperCost", 30, "Black Metal for Copper.");
        RefinedEitrToCopperCost = BindAmount(config, "RefinedEitrToCopperCost", 1, "Refined Eitr for Copper.");
        CopperOutputAmount = BindAmount(config, "CopperOutputAmount", 15, "Copper output.");

        BlackMetalToTinCost = BindAmount(config, "BlackMetalToTinCost", 30, "Black Metal for Tin.");
        RefinedEitrToTinCost = BindAmount(config, "RefinedEitrToTinCost", 1, "Refined Eitr for Tin.");
        TinOutputAmount = BindAmount(config, "TinOutputAmount", 15, "Tin output.");
    }

    /// <summary>
    /// All nine amounts share one section, so each key must be unique. The range limits each amount
    /// to 1 through 999, and BepInEx clamps a value outside it, so 0 becomes 1 and 5000 becomes
    /// 999.
    /// </summary>
    private static ConfigEntry<int> BindAmount(ConfigFile config, string key, int defaultValue, string description)
    {
        return config.Bind(
            "Galdr Table Recipes",
            key,
            defaultValue,
            new ConfigDescription(description, new AcceptableValueRange<int>(1, 999)));
    }
}
