/*
 * Hides the assigned magaz object whenever ClickBtn is invoked, for example by a button.
 */
using UnityEngine;

public class CloseMagazeBtn : MonoBehaviour
{
    public Transform magaz;

    // Use this for initialization
    void Start()
    {

    }
    public void ClickBtn()
    {
        magaz.gameObject.SetActive(false);
    }

}
