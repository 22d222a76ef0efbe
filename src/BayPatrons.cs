/*
 * Button handler that buys 100 patrons for 100 balance, and does nothing when the balance is below
 * 100.
 */
using UnityEngine;

public class BayPatrons : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
        
	}
    public void OnClick()
    {
        if(Balance.balance<100)
        {
            return;
        }
        Balance.balance -= 100;
        PatronsText.patronsCount += 100;
    }
}
