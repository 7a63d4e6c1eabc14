// Plain stand-in for the game's own classes that the plugin uses.
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour { }

public class Smelter : MonoBehaviour
{
    public List<ItemConversion> m_conversion = new();

    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
    }
}
