/*
 * A single tooltip object reached through the static Instance. ShowTooltip sets the text, places
 * the tooltip at the given position plus ToolTipOffset and activates it; HideTooltip deactivates
 * it. Awake hides the tooltip, so it starts invisible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Bound Tooltip/Tooltip Item")]
    public class BoundTooltipItem : MonoBehaviour
    {
        public Text TooltipText;

        public Vector3 ToolTipOffset;

        private static BoundTooltipItem instance;
         
        private void Awake()
        {
            // The last object to wake becomes the instance; the Instance getter falls back to
            // FindObjectOfType only while none has been set.
            instance = this;
            if (!TooltipText)
                TooltipText = this.GetComponentInChildren<Text>();
            HideTooltip();
        }

        public bool IsActive
        {
            get
            {
                // activeSelf ignores parents, so this can be true while an inactive parent still
                // keeps the tooltip hidden.
                return gameObject.activeSelf;
            }
        }

        public void ShowTooltip(string text, Vector3 pos)
        {
            // When the text is unchanged, only the position and active state are updated.
            if (TooltipText.text != text)
                TooltipText.text = text;
            
            this.transform.position = pos + ToolTipOffset;
            this.gameObject.SetActive(true);
        }

        public void HideTooltip()
        {
            this.gameObject.SetActive(false);
        }

        public static BoundTooltipItem Instance {
            get {
                if (instance == null)
                    instance = FindObjectOfType<BoundTooltipItem> ();
                return instance;
            }
        }
    }
}
