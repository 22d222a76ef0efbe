// Stands in for the LeanTween plug-in: moveY, scale and colorText tweens, run each frame on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    private static LeanTween _runner;
    private static List<LTDescr> _tweens = new List<LTDescr>();

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.position.y;
        return Add(time, t =>
        {
            Vector3 position = transform.position;
            position.y = Mathf.Lerp(from, to, t);
            transform.position = position;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localScale;
        return Add(time, t => transform.localScale = Vector3.Lerp(from, to, t));
    }

    public static LTDescr colorText(RectTransform rectTransform, Color to, float time)
    {
        Text text = rectTransform.GetComponent<Text>();
        Color from = text.color;
        return Add(time, t => text.color = Color.Lerp(from, to, t));
    }

    private static LTDescr Add(float time, Action<float> apply)
    {
        // A hidden runner object updates the tweens; a new scene gets a new one.
        if (_runner == null)
        {
            _tweens.Clear();
            _runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        LTDescr tween = new LTDescr(time, apply);
        _tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (tween.Step(Time.deltaTime))
            {
                _tweens.Remove(tween);
                tween.Complete();
            }
        }
    }
}

// A running tween: linear from start to end over its time, one leg each way when ping-ponging.
public class LTDescr
{
    private float _time;
    private float _passed;
    private int _legs = 1;
    private bool _backwards;
    private Action<float> _apply;
    private Action _onComplete;

    public LTDescr(float time, Action<float> apply)
    {
        _time = time;
        _apply = apply;
    }

    public LTDescr setLoopPingPong(int loops)
    {
        _legs = loops * 2;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    // Advances the tween; true when it has ended.
    public bool Step(float deltaTime)
    {
        _passed += deltaTime;
        float t = _time > 0 ? Mathf.Clamp01(_passed / _time) : 1;
        _apply(_backwards ? 1 - t : t);
        if (t < 1)
        {
            return false;
        }
        _passed = 0;
        _backwards = !_backwards;
        return --_legs <= 0;
    }

    public void Complete()
    {
        if (_onComplete != null)
        {
            _onComplete();
        }
    }
}
