/*
 * Accordion group component that requires a vertical layout, content size fitter and toggle group
 * on the same object. It exposes whether items switch instantly or tween, and how long a tween
 * lasts.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
    public class Accordion : MonoBehaviour
    {
        [SerializeField]
        private Transition m_Transition = Transition.Instant;

        /// <summary>
        /// Length of a Tween transition; 0.3 by default.
        /// </summary>
        [SerializeField]
        private float m_TransitionDuration = 0.3f;

        public enum Transition
        {
            Instant,
            Tween
        }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public float transitionDuration
        {
            get { return m_TransitionDuration; }
            set { m_TransitionDuration = value; }
        }
    }
}
