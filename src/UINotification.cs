using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message on screen for some seconds; a new one replaces the one shown.
/// </summary>
public class UINotification : MonoBehaviour
{
    private static UINotification _current;

    private float _timeLeft;
    private bool _unscaledTime;
    private Action _onHide;

    /// <summary>
    /// Shows the text (and the icon, when given) in its own canvas; with unscaledTime the seconds
    /// also run while the game is paused. onHide runs when it goes.
    /// </summary>
    public static void ShowNotification(Sprite icon, string text, float seconds, bool unscaledTime, Action onHide, UINotificationParameters parameters)
    {
        if (_current != null)
        {
            _current.Hide();
        }
        _current = new GameObject("UINotification", typeof(Canvas)).AddComponent<UINotification>();
        _current._timeLeft = seconds;
        _current._unscaledTime = unscaledTime;
        _current._onHide = onHide;
        UIManager.SetToFront(_current.GetComponent<Canvas>());

        Text label = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        label.transform.SetParent(_current.transform);
        label.transform.position = new Vector3(Screen.width * parameters.screenPosition.x, Screen.height * parameters.screenPosition.y, 0);
        label.fontSize = parameters.fontSize;
        label.text = text;
        if (icon != null)
        {
            Image image = new GameObject("Icon", typeof(Image)).GetComponent<Image>();
            image.transform.SetParent(label.transform);
            image.sprite = icon;
        }
    }

    private void Update()
    {
        _timeLeft -= _unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_timeLeft <= 0)
        {
            Hide();
        }
    }

    private void Hide()
    {
        UIManager.Remove(GetComponent<Canvas>());
        Destroy(gameObject);
        if (_onHide != null)
        {
            _onHide();
        }
    }
}
