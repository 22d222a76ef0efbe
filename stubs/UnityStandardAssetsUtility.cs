// Stands in for Standard Assets' Utility scripts: src/TalkingWithNPC.cs imports the namespace and uses nothing from it.
namespace UnityStandardAssets.Utility
{
    public static class UtilityNamespace
    {
    }
}
