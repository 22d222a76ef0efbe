using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no dialog window in its own canvas.
/// </summary>
public class DialogWindowExpPoint : MonoBehaviour
{
    /// <summary>
    /// Yes runs onYes, No runs onNo (when given); both close the window.
    /// </summary>
    public static void Show(string text, Action onYes, Action onNo)
    {
        DialogWindowExpPoint window = new GameObject("DialogWindowExpPoint", typeof(Canvas)).AddComponent<DialogWindowExpPoint>();
        UIManager.SetToFront(window.GetComponent<Canvas>());
        window.AddChild<Text>("Text").text = text;
        window.AddChild<Button>("Yes").onClick.AddListener(() => window.Close(onYes));
        window.AddChild<Button>("No").onClick.AddListener(() => window.Close(onNo));
    }

    private T AddChild<T>(string childName) where T : Component
    {
        GameObject child = new GameObject(childName, typeof(T));
        child.transform.SetParent(transform);
        return child.GetComponent<T>();
    }

    private void Close(Action action)
    {
        UIManager.Remove(GetComponent<Canvas>());
        Destroy(gameObject);
        if (action != null)
        {
            action();
        }
    }
}
