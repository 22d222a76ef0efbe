/*
 * Fades a vignette and chromatic-aberration effect in while FightningController reports any
 * enemies, and out to zero otherwise. Intensity, blur and chromatic aberration each move by at
 * most _lerpSpeed per second.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class VigneteEnabler : MonoBehaviour
{
    private VignetteAndChromaticAberration _vignette;
    [SerializeField]
    private float _lerpSpeed = 1f;

    private float _intensity;
    private float _chromaticAberration;
    private float _blur;

    private void Awake()
    {
        _vignette = GetComponent<VignetteAndChromaticAberration>();
        // The component's values at Awake become the fade-in targets; later edits to the component
        // are overwritten each frame.
        _intensity = _vignette.intensity;
        _blur = _vignette.blur;
        _chromaticAberration = _vignette.chromaticAberration;
    }

    private void Update()
    {
        if (FightningController.Instance.Enemies.Count > 0)
        {
            // MoveTowards steps linearly without overshooting: a target of 0.4 at speed 1 takes
            // 0.4 seconds from zero.
            _vignette.intensity = Mathf.MoveTowards(_vignette.intensity, _intensity, _lerpSpeed * Time.deltaTime);
            _vignette.blur = Mathf.MoveTowards(_vignette.blur, _blur, _lerpSpeed * Time.deltaTime);
            _vignette.chromaticAberration = Mathf.MoveTowards(_vignette.chromaticAberration, _chromaticAberration, _lerpSpeed * Time.deltaTime);
        }
        else
        {
            _vignette.intensity = Mathf.MoveTowards(_vignette.intensity, 0f, _lerpSpeed * Time.deltaTime);
            _vignette.blur = Mathf.MoveTowards(_vignette.blur, 0, _lerpSpeed * Time.deltaTime);
            _vignette.chromaticAberration = Mathf.MoveTowards(_vignette.chromaticAberration, 0, _lerpSpeed * Time.deltaTime);
        }
    }
}
