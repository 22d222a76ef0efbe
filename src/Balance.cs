/*
 * Loads the saved balance, then twice a second shows it in this Text and saves it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class Balance : MonoBehaviour {
    public static int balance = 1000;
    Text txt;
	// Use this for initialization
	void Start () {
        balance = PlayerPrefs.GetInt("balance");
        txt = GetComponent<Text>();
        InvokeRepeating("Work",0,0.5f);
	}
	
    void Work()
    {
        txt.text = "" + balance;
        PlayerPrefs.SetInt("balance", balance);
    }
}
