/*
 * On start, makes the AICharacter on this object fake an attack at the Transform set in the
 * Inspector.
 */
using UnityEngine;

[RequireComponent(typeof(AICharacter))]
public class AIFakeAttackHelper : MonoBehaviour
{
	private AICharacter _aiCharacter;
	[SerializeField]
	private Transform _attackTarget;
	 
	#region UnityMethods
	
	private void Awake()
	{
		_aiCharacter = GetComponent<AICharacter>();
	}

	private void Start()
	{
		_aiCharacter.FakeAttack(_attackTarget);
	}
	#endregion
}
