using UnityEngine;
using UnityEngine.Events;

public class BombQuest : MonoBehaviour {

    [SerializeField] private Transform _boom;
	// Use this for initialization
	void Start () 
    {
        // Explodes on any quest completion, regardless of the result flag; the handler is
        // unsubscribed in OnDestroy.
        GTAQuestSystem.OnQuestCompleted += Boom;

    }
    private void OnDestroy()
    {
        GTAQuestSystem.OnQuestCompleted -= Boom;
    }
    private void Boom(bool value)
    {
        Instantiate(_boom, transform.position, transform.rotation);
    }
}
