/*
 * One source loops a single clip at a time. CrossFade records the requested type and restarts the
 * fade coroutine, which lowers the volume to zero, swaps the clip, then raises the volume to
 * _volume. The shared accessor finds or creates the component. Start plays CurrentClip, which
 * defaults to LevelBackground.
 */
using System.Collections;
using UnityEngine;

public enum MusicType
{
    LevelBackground,
    Fighting
}

/// <summary>
/// Background music: cross-fades between the level and the fight clip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MMusic : MonoBehaviour
{
    [SerializeField] private AudioClip _levelBackground;
    [SerializeField] private AudioClip _fighting;
    [SerializeField] private float _fadeTime = 1f;
    [SerializeField] private float _volume = 0.5f;

    private AudioSource _source;
    private static MMusic _instance;

    public static MMusic Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MMusic>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("MMusic").AddComponent<MMusic>();
            }
            return _instance;
        }
    }

    public MusicType CurrentClip { get; private set; }

    private void Awake()
    {
        _source = GetComponent<AudioSource>();
        _source.loop = true;
    }

    private void Start()
    {
        CrossFade(CurrentClip);
    }

    public void CrossFade(MusicType type)
    {
        CurrentClip = type;
        // Stopping any running fade first lets a new request continue from the current volume, so
        // two coroutines never drive it at once.
        StopAllCoroutines();
        StartCoroutine(Fade(type == MusicType.Fighting ? _fighting : _levelBackground));
    }

    /// <summary>
    /// Fades the playing clip out over half of _fadeTime, then the new one in over the other half.
    /// </summary>
    private IEnumerator Fade(AudioClip clip)
    {
        // With _volume 0.5 and _fadeTime 1, step is 1 per second, so fading out from 0.5 takes 0.5
        // s and fading in takes another 0.5 s.
        float step = _volume * 2f / _fadeTime;
        while (_source.volume > 0)
        {
            _source.volume = Mathf.MoveTowards(_source.volume, 0, step * Time.deltaTime);
            yield return null;
        }
        _source.clip = clip;
        _source.Play();
        while (_source.volume < _volume)
        {
            _source.volume = Mathf.MoveTowards(_source.volume, _volume, step * Time.deltaTime);
            yield return null;
        }
    }
}
