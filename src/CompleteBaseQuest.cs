/*
 * Passes the success flag to a BaseQuest found in the scene, if any.
 */
using UnityEngine;

public class CompleteBaseQuest : MonoBehaviour
{

	public void Complete(bool _success)
	{
		BaseQuest bq = FindObjectOfType<BaseQuest>();
		if (bq != null)
		{
			bq.Completed(_success);
		}
	}
}
