using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ammo counter of the shop: shows and saves the count in the Text on its object, as Balance does.
/// </summary>
public class PatronsText : MonoBehaviour
{
    public static int patronsCount;
    Text txt;

    void Start()
    {
        patronsCount = PlayerPrefs.GetInt("patronsCount");
        txt = GetComponent<Text>();
        InvokeRepeating("Work", 0, 0.5f);
    }

    void Work()
    {
        txt.text = "" + patronsCount;
        PlayerPrefs.SetInt("patronsCount", patronsCount);
    }
}
