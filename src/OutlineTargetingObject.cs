/*
 * Every half second, outlines the player's current battle target. Each renderer under the target
 * is given a copy of an outline material carrying that renderer's main texture. The original
 * shared materials are put back when the target changes or disappears. Work first finds the player
 * by tag together with its character and user-control components, and BattleTarget is read from
 * the user control. The OutlinedMeshes list pairs each renderer with its original shared material
 * so that DeactivateOutline can restore it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class OutlineTargetingObject : MonoBehaviour
{
    [SerializeField] private Material baseOutlineMaterial;

    private Transform _outlinedObj;
    private GTAThirdPersonCharacter _playerPersonal;
    private GTAThirdPersonUserControl _playerUserController;

    private void Start()
    {
        InvokeRepeating("Work", 0, 0.5f);
    }

    private void Work()
    {
        if (!_playerPersonal)
        {
            if (GameObject.FindGameObjectWithTag("Player"))
            {
                if (GameObject.FindGameObjectWithTag("Player").GetComponent<GTAThirdPersonCharacter>())
                {
                    _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<GTAThirdPersonCharacter>();
                    _playerUserController = _playerPersonal.GetComponent<GTAThirdPersonUserControl>();
                }
            }
            // Finding the player uses up the pass, so a target is first checked on the next call,
            // half a second later.
            return;
        }
        if (_playerUserController.BattleTarget != null)
        {
            
            ActivateOutline(_playerUserController.BattleTarget);
        }
        else if (_outlinedObj != null)
        {
            DeactivateOutline();
        }
    }

    private void ActivateOutline(Transform obj)
    {
        if (_outlinedObj == null)
        {
            InitOutline(obj);
        }
        else if(_outlinedObj.GetInstanceID() != obj.GetInstanceID())
        {
            DeactivateOutline();
            InitOutline(obj);
        }
    }

    /// <summary>
    /// Destroys each renderer's outline copy and restores its original shared material.
    /// </summary>
    private void DeactivateOutline()
    {
        _outlinedObj = null;
        foreach (OutlinedMeshes om in _outlinedMeshesList)
        {
            Destroy(om.RendMesh.sharedMaterial);
            om.RendMesh.sharedMaterial = om.BaseMaterial;
        }
        _outlinedMeshesList.Clear();
    }

    private void InitOutline(Transform obj)
    {
        _outlinedMeshesList.Clear();
        _outlinedObj = obj;
        var objRends = obj.GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in objRends)
        {
            // The original shared material is stored before the renderer receives its new one,
            // which is what DeactivateOutline restores.
            _outlinedMeshesList.Add(new OutlinedMeshes(rend, rend.sharedMaterial));
            // The shared outline template's texture is overwritten for each renderer just before
            // it is copied, so each copy takes that renderer's texture.
            baseOutlineMaterial.mainTexture = rend.sharedMaterial.mainTexture;
            rend.material = new Material(baseOutlineMaterial);
        }
    }

    private List<OutlinedMeshes> _outlinedMeshesList = new List<OutlinedMeshes>();

    struct OutlinedMeshes
    {
        private Renderer _rendMesh;
        private Material _baseMaterial;
        
        public OutlinedMeshes(Renderer renderMesh, Material baseNaterial)
        {
            _rendMesh = renderMesh;
            _baseMaterial = baseNaterial;
        }

        public Renderer RendMesh => _rendMesh;

        public Material BaseMaterial => _baseMaterial;
    }
}
