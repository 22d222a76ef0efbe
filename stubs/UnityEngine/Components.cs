// Stand-in for Unity's built-in components, kept plain (no renderer, no audio, no clips): Animator
// (parameters, states, bones as children made on first use, IK goals), Camera, Renderer/Material,
// ParticleSystem (live particles that age and move), AudioSource, Canvas and the asset types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55
    }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name || state != null && state.EndsWith("." + name);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        // Rest pose of a 1.8 m humanoid facing +z, in the character's local space.
        static readonly Dictionary<HumanBodyBones, Vector3> _pose = new Dictionary<HumanBodyBones, Vector3>
        {
            { HumanBodyBones.Hips, new Vector3(0, 1, 0) }, { HumanBodyBones.Spine, new Vector3(0, 1.15f, 0) },
            { HumanBodyBones.Chest, new Vector3(0, 1.3f, 0) }, { HumanBodyBones.UpperChest, new Vector3(0, 1.4f, 0) },
            { HumanBodyBones.Neck, new Vector3(0, 1.55f, 0) }, { HumanBodyBones.Head, new Vector3(0, 1.65f, 0) },
            { HumanBodyBones.LeftHand, new Vector3(-0.35f, 1, 0.15f) }, { HumanBodyBones.RightHand, new Vector3(0.35f, 1, 0.15f) },
            { HumanBodyBones.LeftLowerArm, new Vector3(-0.3f, 1.2f, 0) }, { HumanBodyBones.RightLowerArm, new Vector3(0.3f, 1.2f, 0) },
            { HumanBodyBones.LeftUpperArm, new Vector3(-0.2f, 1.42f, 0) }, { HumanBodyBones.RightUpperArm, new Vector3(0.2f, 1.42f, 0) },
            { HumanBodyBones.LeftUpperLeg, new Vector3(-0.1f, 0.95f, 0) }, { HumanBodyBones.RightUpperLeg, new Vector3(0.1f, 0.95f, 0) },
            { HumanBodyBones.LeftLowerLeg, new Vector3(-0.1f, 0.5f, 0) }, { HumanBodyBones.RightLowerLeg, new Vector3(0.1f, 0.5f, 0) },
            { HumanBodyBones.LeftFoot, new Vector3(-0.1f, 0.08f, 0) }, { HumanBodyBones.RightFoot, new Vector3(0.1f, 0.08f, 0) },
            { HumanBodyBones.LeftToes, new Vector3(-0.1f, 0.02f, 0.15f) }, { HumanBodyBones.RightToes, new Vector3(0.1f, 0.02f, 0.15f) },
        };

        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        readonly Dictionary<int, string> _states = new Dictionary<int, string>();
        readonly Dictionary<AvatarIKGoal, Vector3> _ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, float> _ikWeights = new Dictionary<AvatarIKGoal, float>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        /// <summary>
        /// Always zero, as deltaRotation is always identity; Unity reports the root motion the
        /// animation produced in the last frame.
        /// </summary>
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;

        T Get<T>(string name) => _params.TryGetValue(name, out object v) && v is T t ? t : default(T);
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => _params[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => _params[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        // No state machine consumes triggers here: a trigger stays set until reset.
        public void SetTrigger(string name) => _params[name] = true;

        /// <summary>
        /// Layer -1 is stored as layer 0, and normalizedTime is ignored; in Unity, -1 plays the
        /// first state with that name on any layer, and the given time sets where the state starts.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => _states[Math.Max(layer, 0)] = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { state = _states.TryGetValue(layer, out string s) ? s : null };

        /// <summary>A child named after the bone, made at its rest position on first use.</summary>
        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            // Unity never creates bones: it returns the avatar's bone or null, while here every
            // call gives a Transform.
            Transform t = transform.Find(bone.ToString());
            if (t != null) return t;
            t = new GameObject(bone.ToString()).transform;
            t.SetParent(transform, false);
            t.localPosition = _pose.TryGetValue(bone, out Vector3 p) ? p : new Vector3(0, 1, 0);
            return t;
        }

        static HumanBodyBones Bone(AvatarIKGoal goal) => goal == AvatarIKGoal.LeftFoot ? HumanBodyBones.LeftFoot
            : goal == AvatarIKGoal.RightFoot ? HumanBodyBones.RightFoot : goal == AvatarIKGoal.LeftHand ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => _ikPositions.TryGetValue(goal, out Vector3 p) ? p : GetBoneTransform(Bone(goal)).position;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => _ikPositions[goal] = position;
        public float GetIKPositionWeight(AvatarIKGoal goal) => _ikWeights.TryGetValue(goal, out float w) ? w : 0;
        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) => _ikWeights[goal] = weight;

        // After Update, as Unity's animation pass: root motion, then the IK pass, which starts from
        // the animated pose (no goals, zero weights).
        internal void EngineUpdate()
        {
            _ikPositions.Clear();
            _ikWeights.Clear();
            foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
            {
                if (!m.isActiveAndEnabled) continue;
                PlayerLoop.Send(m, "OnAnimatorMove");
                PlayerLoop.Send(m, "OnAnimatorIK", 0);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(l.x / (l.z * t * aspect) * 0.5f + 0.5f, l.y / (l.z * t) * 0.5f + 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
    public class Shader : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only the name, main texture, colour and shader; Unity's copying constructor
        /// copies every property of the source material.
        /// </summary>
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; shader = source.shader; }
    }

    public class MeshFilter : Component { }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool _instanced;
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; _instanced = false; }
        }
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!_instanced && sharedMaterial != null) { m_Materials[0] = new Material(sharedMaterial); _instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _instanced = true; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying becomes true whenever a clip is set and never turns false, since nothing here
        /// plays or ends the clip; in Unity it goes false when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        /// <summary>
        /// Plays nothing; Unity creates a temporary object with an AudioSource that plays the clip
        /// and then destroys itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }


    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime, startLifetime, startSize;
            public Color startColor;
        }

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration => _ps.duration;
        }

        public float duration = 5;
        public float startLifetime = 5;
        public float startSpeed = 5;
        public int maxParticles = 1000;
        public bool playOnAwake = true;
        // Particles emitted at once by Play (the stand-in has no emission curves).
        public int burstCount = 10;
        readonly List<Particle> _live = new List<Particle>();
        /// <summary>
        /// Set by Play and never cleared, because duration is not checked; unlike in Unity, a
        /// system never stops on its own.
        /// </summary>
        public bool isPlaying { get; private set; }
        public int particleCount => _live.Count;
        public MainModule main => new MainModule(this);

        internal override void DoAwake() { if (playOnAwake) Play(); }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                ps.isPlaying = true;
                ps.Emit(ps.burstCount);
            }
        }
        public void Emit(int count)
        {
            for (int i = 0; i < count && _live.Count < maxParticles; i++)
                _live.Add(new Particle
                {
                    position = transform.position,
                    velocity = (transform.forward + Random.insideUnitSphere * 0.5f).normalized * startSpeed,
                    remainingLifetime = startLifetime,
                    startLifetime = startLifetime,
                    startSize = 1,
                    startColor = Color.white
                });
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _live.Count);
            _live.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            _live.Clear();
            for (int i = 0; i < size; i++) if (particles[i].remainingLifetime > 0) _live.Add(particles[i]);
        }

        internal void Simulate(float dt)
        {
            for (int i = _live.Count - 1; i >= 0; i--)
            {
                Particle p = _live[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0) _live.RemoveAt(i);
                else _live[i] = p;
            }
        }
    }
}
