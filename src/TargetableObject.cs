using UnityEngine;

/// <summary>
/// Marks an object that ranged auto-aim may pick as its target.
/// </summary>
public class TargetableObject : MonoBehaviour
{
}
