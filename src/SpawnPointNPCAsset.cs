using UnityEngine;

/// <summary>
/// A place where an NPC of NpcAsset is made on request.
/// </summary>
public class SpawnPointNPCAsset : MonoBehaviour
{
    [SerializeField]
    private string _npcKey;

    public Transform SpawnNpc()
    {
        return Instantiate(NpcAsset.Instance.GetExactNpc(_npcKey), transform.position, transform.rotation);
    }
}
