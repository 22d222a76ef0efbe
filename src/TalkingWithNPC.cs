/*
 * Runs a scripted conversation between the player and NPC actors spawned from _actorsSpawnPoints.
 * Awake stores the camera's parent and spawns the actors. OnTriggerStay starts the talk once for a
 * player that is not flying, and StartTalking then freezes the player, deactivates AIs targeting
 * the player, gives everyone the talking animator and plays the first step. Within this class
 * NextStep is called only from StartTalking, so later steps advance only when it is called from
 * outside, and the call after the last step runs EndTalking. EndTalking reverses these changes and
 * can destroy the actors and this object.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityStandardAssets.Utility;

public class TalkingWithNPC : MonoBehaviour
{
    [Serializable]
    public class TalkingStepUnityEvent : UnityEvent<TalkingStep> { }

    [Serializable]
    public class TalkingStep
    {
        [SerializeField]
        public int _actorID;

        [SerializeField]
        public string message;

        public bool actorIsPlayer;
    }


    public Vector3 deltaPositionCamera;
    private Transform _cameraContainer;
    /// <summary>
    /// Index of the next step to play; it is never reset.
    /// </summary>
    private int _stepID = 0;
    [SerializeField] private RuntimeAnimatorController _talkingAnimator;
    private RuntimeAnimatorController playerAnimator;
    [SerializeField] private bool destroyAfterEnd = false;
    public UnityEvent OnStartTalking = new UnityEvent();
    public UnityEvent OnEndTalking = new UnityEvent();
    public TalkingStepUnityEvent OnNextStep = new TalkingStepUnityEvent();

    [SerializeField]
    private List<TalkingStep> _steps = new List<TalkingStep>();

    private List<Animator> _actors = new List<Animator>();
    private Animator player;

    [SerializeField]
    private SpawnPointNPCAsset[] _actorsSpawnPoints = new SpawnPointNPCAsset[1];


    public List<TalkingStep> Steps { get { return _steps; } }

    private const string tagPlayer = "Player";
    /// <summary>
    /// Set on the first qualifying trigger and never cleared, so the talk starts at most once for
    /// this component.
    /// </summary>
    private bool _talkingStart = false;
    MonoBehaviour[] monoBehaviours;
    /// <summary>
    /// Filled in _actors order so EndTalking can restore each actor's animator by the same index.
    /// </summary>
    private List<RuntimeAnimatorController> standartNPCAnimators = new List<RuntimeAnimatorController>();
    /// <summary>
    /// AIs whose target was the player; they are deactivated during the talk and reactivated in
    /// EndTalking.
    /// </summary>
    private List<AICharacter> aggressiveAICharacters = new List<AICharacter>();

    void Awake()
    {
        // Kept so EndTalking can reattach the camera after it is detached for the talk.
        _cameraContainer = Camera.main.transform.parent;
        RelaceActorsByNPCAsset();
    }

    private void RelaceActorsByNPCAsset()
    {
        // With no spawn points nothing is spawned and _actors stays empty.
        if (_actorsSpawnPoints.Length == 0)
        {
            return;
        }

        // Any existing actors are destroyed first, then one actor is spawned per point in array
        // order, so _actorID 0 is the first spawn point.
        foreach (Animator animator in _actors)
        {
            Destroy(animator.transform.gameObject);
        }
        _actors.Clear();

        foreach (SpawnPointNPCAsset point in _actorsSpawnPoints)
        {
            var actorTransform = point.SpawnNpc();
            _actors.Add(actorTransform.GetComponent<Animator>());
        }
    }


    public void StartTalking()
    {
        // With no steps nothing changes and OnStartTalking is not raised.
        if (_steps.Count == 0)
        {
            return;
        }
        if (OnStartTalking != null)
        {
            OnStartTalking.Invoke();
        }

        // The camera is detached so NextStep can place it in world space, and the game menu canvas
        // is hidden.
        Camera.main.transform.SetParent(null);
        GameMenu.Instance.GetComponent<Canvas>().enabled = false;
        //freezing player and actors
        var playerStartPosition = player.transform.position;
        // The player's own controller is saved for EndTalking before the talking animator replaces
        // it.
        playerAnimator = player.runtimeAnimatorController;
        player.runtimeAnimatorController = _talkingAnimator;
        // The player is placed 1.5 units in front of the first actor and turned toward it.
        player.transform.position = _actors[0].transform.position + _actors[0].transform.forward * 1.5f;
        player.transform.LookAt(_actors[0].transform.position);


        // The enabled components are kept so that EndTalking re-enables exactly these, and not
        // those the player had disabled before the talk.
        monoBehaviours = player.GetComponents<MonoBehaviour>().Where(mono => mono.enabled).ToArray();
        foreach (MonoBehaviour mono in monoBehaviours)
        {
            mono.enabled = false;
        }

        //save aggressive targets of ai
        var ais = FindObjectsOfType<AICharacter>();
        foreach (var ai in ais)
        {
            if (ai.AttackTarget == player.transform)
            {
                aggressiveAICharacters.Add(ai);
                ai.gameObject.SetActive(false);

            }
        }

        // Kinematic, so physics does not move the frozen player during the talk.
        player.GetComponent<Rigidbody>().isKinematic = true;

        for (int i = 0; i < _actors.Count; i++)
        {
            var actorStartPosition = _actors[i].transform.position;

            standartNPCAnimators.Add(_actors[i].runtimeAnimatorController);
            _actors[i].runtimeAnimatorController = _talkingAnimator;
            // The position read before the controller swap is written back after it, keeping the
            // actor in place.
            _actors[i].transform.position = actorStartPosition;


            if (_actors[i].GetComponent<Rigidbody>())
            {
                _actors[i].GetComponent<Rigidbody>().isKinematic = true;
            }
        }
        var playerPosition = player.transform.position;
        foreach (Animator actor in _actors)
        {
            // Actors face the player's new position, not the one before the move.
            actor.transform.LookAt(playerPosition);

        }

        var mr = GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.enabled = false;
        }

        // Disabling the collider stops further trigger callbacks; EndTalking turns the renderer
        // back on but not the collider.
        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = false;

        }
        // Plays the first step at once, so a talk with three steps ends on the fourth NextStep
        // call.
        NextStep();

    }

    public void NextStep()
    {
        // With three steps, calls one to three play steps 0 to 2, and the fourth call ends the
        // talk.
        if (_stepID == _steps.Count)
        {
            EndTalking();
            return;
        }

        Transform actor = null;

        // The player first faces the first actor, whoever speaks.
        actor = _actors[0].transform;

        player.transform.LookAt(actor.position);

        // When the player speaks, every actor turns to the player; otherwise the player turns to
        // the speaking actor.
        if (_steps[_stepID].actorIsPlayer)
        {
            actor = player.transform;

            var playerPosition = actor.position;
            foreach (Animator actorAnimator in _actors)
            {
                actorAnimator.transform.LookAt(playerPosition);
            }
        }
        else
        {
            actor = _actors[_steps[_stepID]._actorID].transform;

            player.transform.LookAt(actor.position);

        }

        var actorPos = actor.transform.position;

        actor.GetComponent<Animator>().SetTrigger("StartTalking");
        // A random blend value between 0 and 1 picks the talking animation for this line.
        actor.GetComponent<Animator>().SetFloat("BlendTalking", UnityEngine.Random.Range(0f, 1f));

        //to restore actor position after playing animation

        actor.transform.position = actorPos;


        //back camera to others lookings
        Camera.main.transform.position = actor.position + actor.forward * 2f + actor.right + actor.up * 1.5f + deltaPositionCamera;
        // The camera sits 2 units in front of the speaker, 1 to the right and 1.5 up, shifted by
        // deltaPositionCamera, and aims at a point 1.5 units above the speaker.
        Camera.main.transform.LookAt(actor.position + actor.up * 1.5f);

        if (OnNextStep != null)
        {
            // Raised before the index advances, so listeners get the step being played.
            OnNextStep.Invoke(_steps[_stepID]);
        }
        _stepID++;
    }
    public void EndTalking()
    {
        // The camera returns to its stored parent with its local position and rotation reset.
        Camera.main.transform.SetParent(_cameraContainer);
        Camera.main.transform.localPosition = Vector3.zero;
        Camera.main.transform.localRotation = Quaternion.identity;
        GameMenu.Instance.GetComponent<Canvas>().enabled = true;
        Vector3 playerPos = player.transform.position;
        player.runtimeAnimatorController = playerAnimator;
        player.transform.position = playerPos;
        player.GetComponent<Rigidbody>().isKinematic = false;
        // Only the components that were enabled when the talk began are turned back on.
        foreach (MonoBehaviour mono in monoBehaviours)
        {
            mono.enabled = true;
        }
        if (aggressiveAICharacters.Count > 0)
        {
            foreach (var ai in aggressiveAICharacters)
            {
                ai.gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < _actors.Count; i++)
        {
            var actorStartPosition = _actors[i].transform.position;

            // Restores each actor's original animator by the same index used in StartTalking.
            _actors[i].runtimeAnimatorController = standartNPCAnimators[i];
            _actors[i].transform.position = actorStartPosition;

            if (_actors[i].GetComponent<Rigidbody>())
            {
                _actors[i].GetComponent<Rigidbody>().isKinematic = false;
            }
        }
        // Either the actors and this object are removed, or this object's mesh is shown again.
        if (destroyAfterEnd)
        {
            foreach (Animator actor in _actors)
            {
                Destroy(actor.transform.gameObject);
            }
            Destroy(gameObject);
        }
        else
        {


            if (GetComponent<MeshRenderer>() != null)
            {
                GetComponent<MeshRenderer>().enabled = true;
            }
        }
        if (OnEndTalking != null)
        {
            // Still raised after Destroy(gameObject), because Unity destroys the object only at
            // the end of the frame.
            OnEndTalking.Invoke();
        }
    }

    void OnTriggerStay(Collider col)
    {
        // OnTriggerStay fires on every physics step while the player stays inside, so the flag
        // keeps the talk from restarting.
        if ((!_talkingStart) && col.gameObject.CompareTag(tagPlayer))
        {
            var character = col.gameObject.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
            if (character && character.IsFlying)
            {
                // A flying player is skipped without setting the flag, so the talk can still start
                // once they land inside the trigger.
                return;
            }

            // Set before the empty-steps check, so with no steps the trigger is spent without
            // showing any UI.
            _talkingStart = true;

            if (_steps.Count == 0)
            {
                return;
            }

            player = col.gameObject.GetComponent<Animator>();

            TalkingUI.Show(this);
            StartTalking();
        }
    }
}
