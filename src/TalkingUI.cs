/*
 * Shows a conversation step by step, typing each step's localized message letter by letter. Show
 * sets _showFor before instantiating the TalkingUI prefab from Resources, since the new window's
 * Awake reads it and OnEnable then subscribes to that talk's events. A second Show while a window
 * is open is ignored, and ending the talk closes and destroys the window.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TalkingUI : MonoBehaviour
{
	[SerializeField]
	private Text _talkingText;
	[SerializeField]
	private float _talkingSpeed = 30f;

	private TalkingWithNPC _talkingWithNPC;

	private static TalkingUI _instance;
	// The talk that Show opens the window for, read by the window's Awake.
	private static TalkingWithNPC _showFor;

	#region UnityMethods
	private void Awake()
	{
		// The window and its event hookups follow the talk given to Show.
		_talkingWithNPC = _showFor;
	}

	private void OnEnable()
	{
		_talkingWithNPC.OnStartTalking.AddListener(OnStartTalking);
		_talkingWithNPC.OnEndTalking.AddListener(OnEndTalking);
		_talkingWithNPC.OnNextStep.AddListener(OnNextStep);
	}

	private void OnDisable()
	{
		_talkingWithNPC.OnStartTalking.RemoveListener(OnStartTalking);
		_talkingWithNPC.OnEndTalking.RemoveListener(OnEndTalking);
		_talkingWithNPC.OnNextStep.RemoveListener(OnNextStep);
	}
	#endregion
	private void OnStartTalking()
	{

	}

	private void OnEndTalking()
	{
		Close();
	}

	private void OnNextStep(TalkingWithNPC.TalkingStep step)
	{
		// A new step stops the message still typing and starts the next one.
		StopAllCoroutines();
		StartCoroutine(PrintMessage(step.message));
	}

	public static void Show(TalkingWithNPC talkingWithNPC)
	{
		if (_instance != null)
		{
			return;
		}

		_showFor = talkingWithNPC;
		_instance = Instantiate(Resources.Load<TalkingUI>("TalkingUI"));
		UIManager.SetToFront(_instance.GetComponent<Canvas>());
	}

	public void NextStepButton()
	{
		_talkingWithNPC.NextStep();
	}

	/// <summary>
	/// Adds one character per 1 / _talkingSpeed seconds, so at 30 a 60-character message takes
	/// about 2 seconds.
	/// </summary>
	IEnumerator PrintMessage(string message)
	{
		_talkingText.text = string.Empty;
		message = XLocalization.Get(message);

		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < message.Length; i++)
		{
			sb.Append(message[i]);
			_talkingText.text = sb.ToString();
			yield return new WaitForSeconds(1f / _talkingSpeed);
		}

		yield return null;
	}

	public void Close()
	{
		// Clearing _instance lets the next Show open a new window.
		_instance = null;
		UIManager.Remove(GetComponent<Canvas>());
		Destroy(gameObject);
	}
}
