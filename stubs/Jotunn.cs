// Small working replacement for the Jotunn modding library: the recipe and conversion configs and the managers that keep them.
using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Configs
{
    public static class CraftingStations
    {
        public const string GaldrTable = "piece_magetable";
    }

    public class RecipeConfig
    {
        public string Name { get; set; }
        public string Item { get; set; }
        public int Amount { get; set; }
        public bool Enabled { get; set; }
        public string CraftingStation { get; set; }
        public int MinStationLevel { get; set; }
        public List<(string Item, int Amount, int AmountPerLevel)> Requirements { get; } = new();

        public void AddRequirement(string item, int amount, int amountPerLevel) => Requirements.Add((item, amount, amountPerLevel));
    }

    public class SmelterConversionConfig
    {
        public string Station { get; set; }
        public string FromItem { get; set; }
        public string ToItem { get; set; }
    }
}

namespace Jotunn.Entities
{
    public class CustomRecipe
    {
        public CustomRecipe(RecipeConfig config) => Config = config;

        public RecipeConfig Config { get; }
    }

    public class CustomItemConversion
    {
        public CustomItemConversion(SmelterConversionConfig config) => Config = config;

        public SmelterConversionConfig Config { get; }
    }
}

namespace Jotunn.Managers
{
    public class ItemManager
    {
        public static ItemManager Instance { get; } = new();

        /// <summary>Raised once the game's items are registered.</summary>
        public static event Action OnItemsRegistered;

        public List<CustomRecipe> Recipes { get; } = new();
        public List<CustomItemConversion> ItemConversions { get; } = new();

        public bool AddRecipe(CustomRecipe recipe) => AddUnique(Recipes, recipe, r => r.Config.Name == recipe.Config.Name);

        /// <summary>
        /// Conversions are only stored here and never added to a Smelter, unlike Jotunn, which
        /// applies them to the named station; here a blastfurnace's m_conversion changes only
        /// through code that edits it directly.
        /// </summary>
        public bool AddItemConversion(CustomItemConversion conversion) => AddUnique(ItemConversions, conversion,
            c => c.Config.Station == conversion.Config.Station && c.Config.FromItem == conversion.Config.FromItem);

        /// <summary>Called by the game once its items are loaded.</summary>
        public void RegisterItems() => OnItemsRegistered?.Invoke();

        private static bool AddUnique<T>(List<T> list, T item, Func<T, bool> sameAs)
        {
            if (list.Any(sameAs)) return false;
            list.Add(item);
            return true;
        }
    }

    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new();

        private readonly Dictionary<string, GameObject> prefabs = new();

        /// <summary>Called by the game for each prefab it loads.</summary>
        public void AddPrefab(GameObject prefab) => prefabs[prefab.name] = prefab;

        public GameObject GetPrefab(string name) => prefabs.TryGetValue(name, out var prefab) ? prefab : null;
    }
}
