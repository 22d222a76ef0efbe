using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemies preparing a strike on the player, which the player may counter.
/// </summary>
public static class ContrAttackTargetManager
{
    public static List<Transform> ContrAttackTargets = new List<Transform>();
}
