/*
 * Maps ParticlesType values to particle prefabs through a ScriptableObject singleton. On first use
 * it is loaded from a Resources asset named ParticlesAsset, or created empty in memory if none is
 * found. ParticleItem is a serialized pair of a type and its prefab.
 */
using UnityEngine;
using System;

public class ParticlesAsset : ScriptableObject
{
    [SerializeField]
    private ParticleItem[] _particles;
    
    private static ParticlesAsset _instance;
    
    private const string AssetName = "ParticlesAsset";
    public static ParticlesAsset Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<ParticlesAsset>(AssetName);

                if (_instance == null)
                {
                    _instance = CreateInstance<ParticlesAsset>();
                }
            }

            return _instance;
        }
    }

    private const string AssetPath = "Assets/Resources";
    private const string AssetExtension = ".asset";

    public GameObject GetParticles(ParticlesType type)
    {
        // Linear search that returns the first item of that type, so later duplicates are never
        // reached; null means no item matched.
        ParticleItem item = Array.Find<ParticleItem>(_particles, x => x.Type == type);

        if (item == null)
            return null;

        return item.ParticlesPrefab;
    }
}

[System.Serializable]
public class ParticleItem
{
    [SerializeField]
    private ParticlesType _type;

    [SerializeField]
    private GameObject _particlesPrefab;

    public ParticlesType Type
    {
        get { return _type; }
    }
    public GameObject ParticlesPrefab
    {
        get { return _particlesPrefab; }
    }
}
