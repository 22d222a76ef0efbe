// Stand-in for the Standard Assets CrossPlatformInputManager: virtual axes and buttons that the
// example or a test sets; a button pressed between frames reads as down during the next frame only.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly ButtonStates<string> _buttons = new ButtonStates<string>();

        public static float GetAxis(string name) => _axes.TryGetValue(name, out float v) ? v : 0;
        public static bool GetButtonDown(string name) => _buttons.Down(name);
        public static bool GetButtonUp(string name) => _buttons.Up(name);
        public static void SetAxis(string name, float value) => _axes[name] = value;
        public static void SetButtonDown(string name) => _buttons.Set(name, true);
        public static void SetButtonUp(string name) => _buttons.Set(name, false);

        internal static void BeginFrame() => _buttons.BeginFrame();
        internal static void Reset() { _axes.Clear(); _buttons.Reset(); }
    }
}
