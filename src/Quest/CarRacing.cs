using UnityEngine;

namespace Quest.Racing
{
    /// <summary>
    /// Marks a car taking part in a race; it is not offered for entering.
    /// </summary>
    public class CarRacing : MonoBehaviour
    {
    }
}
