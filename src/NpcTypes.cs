/*
 * Categories used to pick random NPC prefabs from NpcAsset.
 */
namespace NpcTypes
{
    public enum NpcType
    {
        footPassangers,
        criminals,
        enemies
    }
}
