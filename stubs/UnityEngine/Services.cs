// Stand-in for Unity's engine services: Time, Input, Screen, PlayerPrefs (in memory), Debug (to the
// console), Gizmos (nothing drawn), QualitySettings and Application (screenshots as blank PNGs).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        // Inside FixedUpdate deltaTime is the fixed step, as in Unity.
        public static float deltaTime => inFixedStep ? fixedDeltaTime : _deltaTime;

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = PlayerLoop.FrameTime;
            _deltaTime = PlayerLoop.FrameTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += _deltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = _deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }

    /// <summary>Buttons pressed between frames: down during the next frame only, held until released.</summary>
    internal class ButtonStates<T>
    {
        readonly HashSet<T> _held = new HashSet<T>();
        HashSet<T> _down = new HashSet<T>(), _up = new HashSet<T>(), _pendingDown = new HashSet<T>(), _pendingUp = new HashSet<T>();
        public void Set(T key, bool pressed)
        {
            if (pressed && _held.Add(key)) _pendingDown.Add(key);
            if (!pressed && _held.Remove(key)) _pendingUp.Add(key);
        }
        public bool Held(T key) => _held.Contains(key);
        public bool Down(T key) => _down.Contains(key);
        public bool Up(T key) => _up.Contains(key);
        public void BeginFrame()
        {
            _down = _pendingDown; _up = _pendingUp;
            _pendingDown = new HashSet<T>(); _pendingUp = new HashSet<T>();
        }
        public void Reset() { _held.Clear(); _down.Clear(); _up.Clear(); _pendingDown.Clear(); _pendingUp.Clear(); }
    }

    public static class Input
    {
        static readonly ButtonStates<KeyCode> _keys = new ButtonStates<KeyCode>();
        static readonly ButtonStates<int> _mouse = new ButtonStates<int>();
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool pressed) => _keys.Set(key, pressed);
        public static void SetMouseButton(int button, bool pressed) => _mouse.Set(button, pressed);

        public static bool GetKeyDown(KeyCode key) => _keys.Down(key);
        public static bool GetMouseButton(int button) => _mouse.Held(button);

        internal static void BeginFrame() { _keys.BeginFrame(); _mouse.BeginFrame(); }
        internal static void Reset() { _keys.Reset(); _mouse.Reset(); acceleration = Vector3.zero; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 640 by 360 that code may assign in this stub, unlike Unity, where Screen.width
        /// and Screen.height are read-only and follow the actual window.
        /// </summary>
        public static int width = 640;
        public static int height = 360;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => _values[key] = value;
        public static void DeleteAll() => _values.Clear();
    }

    public static class Debug
    {
        /// <summary>Every line logged since the last PlayerLoop.Reset (stand-in only).</summary>
        public static readonly List<string> Lines = new List<string>();
        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            Lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception e) => Write("Exception", e);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class QualitySettings
    {
        public static float lodBias = 1;
    }

    public static class Application
    {

        /// <summary>Writes a blank PNG of the screen size times superSize; there is no renderer.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            // The file is written at once here, while Unity saves the screenshot at the end of the
            // current frame, after rendering.
            int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
            using (var file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new MemoryStream();
                WriteInt(header, w); WriteInt(header, h);
                header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
                Chunk(file, "IHDR", header.ToArray());
                var data = new MemoryStream();
                using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
                {
                    var row = new byte[1 + w * 3];
                    for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
                }
                Chunk(file, "IDAT", data.ToArray());
                Chunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { t, data })
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            WriteInt(s, (int)~crc);
        }
    }
}
