using System;
using UnityEngine;

/// <summary>
/// Table of NPC prefabs by type and key, kept as an asset under Resources.
/// </summary>
public class NpcAsset : ScriptableObject
{
    [Serializable]
    public class NpcItem
    {
        public string key;
        public NpcTypes.NpcType type;
        public Transform prefab;
    }

    [SerializeField]
    private NpcItem[] _npcs;

    private static NpcAsset _instance;

    public static NpcAsset Instance
    {
        get
        {
            // Loaded on first use.
            if (_instance == null)
            {
                _instance = Resources.Load<NpcAsset>("NpcAsset");
            }
            return _instance;
        }
    }

    /// <summary>
    /// A random prefab of the type; the asset must hold one.
    /// </summary>
    public Transform GetRandomNpc(NpcTypes.NpcType type)
    {
        NpcItem[] items = Array.FindAll(_npcs, x => x.type == type);
        return items[UnityEngine.Random.Range(0, items.Length)].prefab;
    }

    /// <summary>
    /// The prefab with this key, or null.
    /// </summary>
    public Transform GetExactNpc(string key)
    {
        NpcItem item = Array.Find(_npcs, x => x.key == key);
        if (item == null)
            return null;
        return item.prefab;
    }
}
