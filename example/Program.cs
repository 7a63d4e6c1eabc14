// Plays the host's part, the game with BepInEx: lays out the game's prefabs, loads the plugin, says the items are registered.
using AllTheOresMagic;
using Jotunn.Managers;
using UnityEngine;

// Registers a new GameObject under this name with PrefabManager and returns the T attached to it,
// so lookups by name find that component's object.
T Prefab<T>(string name) where T : Component, new()
{
    var prefab = new GameObject(name);
    PrefabManager.Instance.AddPrefab(prefab);
    return prefab.AddComponent<T>();
}

var items = new[] { "IronScrap", "Iron", "CopperOre", "Copper", "TinOre", "Tin", "BlackMetalScrap", "BlackMetal" }.ToDictionary(n => n, Prefab<ItemDrop>);
var blastFurnace = Prefab<Smelter>("blastfurnace");
blastFurnace.m_conversion.Add(new Smelter.ItemConversion { m_from = items["BlackMetalScrap"], m_to = items["BlackMetal"] });

// AddComponent sends Awake at once, so any setup in the plugin's Awake runs inside this call.
var plugin = new GameObject("BepInEx_Manager").AddComponent<AllTheOresMagicPlugin>();
// This comes after the plugin is added, so any handler it subscribed in Awake runs now and sees
// the prefabs above.
ItemManager.Instance.RegisterItems();

foreach (var recipe in ItemManager.Instance.Recipes.Select(r => r.Config))
    Console.WriteLine($"{recipe.CraftingStation}: {string.Join(" + ", recipe.Requirements.Select(r => $"{r.Amount} {r.Item}"))} -> {recipe.Amount} {recipe.Item}");
foreach (var conversion in blastFurnace.m_conversion)
    Console.WriteLine($"blastfurnace: {conversion.m_from.gameObject.name} -> {conversion.m_to.gameObject.name}");
// Destroy sends OnDestroy to the plugin straight away.
UnityEngine.Object.Destroy(plugin);
