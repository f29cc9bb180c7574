// A stand-in for the Unity engine: the per-frame state (time, screen, application paths, pointer
// input as mouse and as one touch) that the host sets, and the debug log.
using System.IO;

namespace UnityEngine
{
    /// <summary>Frame timing; the host sets both values before each frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; set; }
        public static float smoothDeltaTime { get; set; }
    }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
    }

    /// <summary>The screen in pixels; the host sets the size.</summary>
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static int sleepTimeout { get; set; } = -2;   // -2: the system setting, -1: never sleep
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        /// <summary>The orientation asked for.</summary>
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    /// <summary>Where the data lives; the host sets both paths.</summary>
    public static class Application
    {
        public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();
        public static int targetFrameRate { get; set; } = -1;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    /// <summary>
    /// The pointer, as a mouse and, as on a phone, as one finger. The host calls SetPointer once
    /// per frame before Update; positions are screen pixels with the origin at the bottom left.
    /// </summary>
    public static class Input
    {
        static bool down, wasDown;
        static Vector3 current, previous;

        /// <summary>Where the current (or just ended) press began.</summary>
        internal static Vector3 pressPosition { get; private set; }

        public static void SetPointer(bool pressed, Vector3 position)
        {
            wasDown = down;
            previous = current;
            down = pressed;
            current = position;
            if (down && !wasDown) pressPosition = position;
        }

        public static Vector3 mousePosition => current;

        /// <summary>There is no wheel.</summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;

        /// <summary>True only in the frame the press begins.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down && !wasDown;

        /// <summary>True only in the frame the press ends.</summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && !down && wasDown;

        /// <summary>One while the finger is down and in the frame it lifts, otherwise none.</summary>
        public static int touchCount => down || wasDown ? 1 : 0;

        public static Touch[] touches
        {
            get
            {
                if (!down && !wasDown) return new Touch[0];
                var t = new Touch { position = current };
                if (!wasDown)
                    t.phase = TouchPhase.Began;
                else
                {
                    t.deltaPosition = current - previous;
                    if (!down) t.phase = TouchPhase.Ended;
                    else t.phase = current == previous ? TouchPhase.Stationary : TouchPhase.Moved;
                }
                return new[] { t };
            }
        }
    }

    /// <summary>The log is kept out of the host's output: the stand-in keeps no log.</summary>
    public static class Debug
    {
        public static void Log(object message) { }
    }
}
