// Stands in for Standard Assets' VignetteAndChromaticAberration camera effect (its settings only; nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
        public float blur = 0f;
        public float chromaticAberration = 0.2f;
    }
}
