/*
 * Scene singleton that spawns particle effects as children of its own Canvas on the UI layer.
 * CreateParticles plays a one-shot copy at a position local to the canvas and destroys it after
 * the system's duration. CreateDirectedUIParticles looks the prefab up in ParticlesAsset by type
 * and aims a DirectedParticles at a transform, given directly or resolved from a UIElement through
 * GTAUIManager. PlayParticles replays an existing system in place.
 */
using UnityEngine;

public class UIParticlesManager : MonoBehaviour
{
    [SerializeField]
    private Canvas _canvas;

    private static UIParticlesManager _instance;

    public static UIParticlesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Stays null while no such object is in the scene; the first one found is cached.
                _instance = FindObjectOfType<UIParticlesManager>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Replaces the serialized canvas with the Canvas on this same object.
        _canvas = GetComponent<Canvas>();
    }

    public void CreateParticles(ParticleSystem particlesPrefab, Vector3 pos)
    {
        var particles = Instantiate(particlesPrefab, _canvas.transform);
        // Here pos is relative to the canvas, while the directed variant places its copy in world
        // space.
        particles.transform.localPosition = pos;
        particles.transform.localScale = Vector3.one;
        particles.gameObject.layer = LayerMask.NameToLayer("UI");

        // GetComponentsInChildren includes the root, so each object holding a particle system goes
        // on the UI layer; other children keep their layer.
        ParticleSystem[] list = particles.GetComponentsInChildren<ParticleSystem>();
        if(list.Length > 0)
        {
            foreach (ParticleSystem ps in list)
            {
                ps.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }

        particles.Play(true);

        // main.duration counts from spawn, so particles still alive at that point disappear with
        // the object.
        Destroy(particles.gameObject, particles.main.duration);
    }

    public void CreateDirectedUIParticles(
        ParticlesType particleType,
        Vector3 startPosition,
        Transform target,
        float lifeTime = 10)
    {
        GameObject particlesPrefab = ParticlesAsset.Instance.GetParticles(particleType);

        if(particlesPrefab == null)
        {
            Debug.LogError(string.Format("{0} particles not found in ParticlesAsset.", particleType.ToString()));
            return;
        }

        GameObject particlesInstance = Instantiate(
            particlesPrefab, 
            startPosition, 
            Quaternion.identity,
            _canvas.transform
            );

        DirectedParticles targetForParticles = particlesInstance.GetComponent<DirectedParticles>();
        if (!targetForParticles)
        {
            // Added when the prefab lacks one. SetTarget only stores the transform, so it can run
            // before this component's Start.
            targetForParticles = particlesInstance.AddComponent<DirectedParticles>();
        }
        targetForParticles.SetTarget(target);
        // Only the root's layer changes here.
        targetForParticles.gameObject.layer = LayerMask.NameToLayer("UI");
    }

    public void CreateDirectedUIParticles(
            ParticlesType particleType, 
            Vector3 startPosition, 
            UIElement targetUIElement,
            float lifeTime = 10
        )
    {
        UIManagebleElement element = GTAUIManager.Instance.UIElementToButton(targetUIElement);
        if(element == null)
        {
            Debug.LogError(string.Format("UIElement {0} not found.", targetUIElement.ToString()));
            return;
        }
        CreateDirectedUIParticles(particleType, startPosition, element.transform);
    }

    public void PlayParticles(ParticleSystem particles, Vector3 pos)
    {
        particles.transform.localPosition = pos;
        particles.Play(true);
    }
}
