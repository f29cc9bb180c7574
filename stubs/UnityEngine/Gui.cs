// A stand-in for the Unity engine: the immediate-mode GUI. Controls are placed through the group
// and scroll-view offsets and GUI.matrix, buttons answer the pointer from Input, and everything
// drawn in a frame is recorded in GUI.drawn so that the host can print it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = new Color(0, 0, 0, 1);
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
    }

    public class GUISkin : Object
    {
        public GUISkin() { name = "GUISkin"; }
    }

    public static class GUI
    {
        /// <summary>One thing drawn in the frame, with its rect as placed on the screen (pixels, origin top left).</summary>
        public sealed class Drawn
        {
            /// <summary>"text" (a label), "button", "texture" or "field" (a text field).</summary>
            public string kind { get; internal set; }
            /// <summary>Label text, button caption, or field text as shown (masked for passwords).</summary>
            public string text { get; internal set; }
            public Rect rect { get; internal set; }
            /// <summary>True when some of rect shows through the enclosing groups and scroll views.</summary>
            public bool visible { get; internal set; }
            /// <summary>The texture's name (for a button, its style's background), or null.</summary>
            public string texture { get; internal set; }
        }

        struct Area { public Vector2 offset; public Rect clip; }

        static readonly List<Drawn> records = new List<Drawn>();
        static readonly Stack<Area> areas = new Stack<Area>();
        // Until the host's first BeginFrame nothing is clipped.
        static Area area = new Area { clip = new Rect(-1e9f, -1e9f, 2e9f, 2e9f) };
        static GUISkin currentSkin, defaultSkin;
        static bool clickTaken;

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool changed { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static GUISkin skin
        {
            get => currentSkin ?? (defaultSkin ??= new GUISkin());
            set => currentSkin = value;
        }

        /// <summary>What was drawn since the last BeginFrame, in drawing order.</summary>
        public static IReadOnlyList<Drawn> drawn => records;

        /// <summary>Called by the host before OnGUI: clears the record and resets the GUI state.</summary>
        public static void BeginFrame()
        {
            records.Clear();
            areas.Clear();
            area = new Area { offset = Vector2.zero, clip = new Rect(0, 0, Screen.width, Screen.height) };
            matrix = Matrix4x4.identity;
            color = Color.white;
            contentColor = Color.white;
            changed = false;
            clickTaken = false;
        }

        public static void BeginGroup(Rect position)
        {
            areas.Push(area);
            area = new Area
            {
                offset = area.offset + new Vector2(position.x, position.y),
                clip = Intersect(area.clip, ToScreen(position))
            };
        }

        public static void EndGroup() => Pop();

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) =>
            BeginScrollView(position, scrollPosition, viewRect, false, false);

        /// <summary>
        /// Shows viewRect through position, moved by the scroll position, which is kept between 0
        /// and how far the view reaches past position; returns the scroll position.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect,
            bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            scrollPosition.x = Math.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
            scrollPosition.y = Math.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
            areas.Push(area);
            area = new Area
            {
                offset = area.offset + new Vector2(position.x - scrollPosition.x - viewRect.x,
                                                   position.y - scrollPosition.y - viewRect.y),
                clip = Intersect(area.clip, ToScreen(position))
            };
            return scrollPosition;
        }

        public static void EndScrollView() => Pop();

        /// <summary>True in the frame the pointer is released when press and release both fell on it.</summary>
        public static bool Button(Rect position, string text) => Button(position, text, null);

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Rect r = ToScreen(position);
            bool hit = TakeClick(r);
            if (hit) changed = true;
            Record("button", text, r, style?.normal?.background);
            return hit;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (string.IsNullOrEmpty(text)) return;
            Record("text", text, ToScreen(position), null);
        }

        public static void DrawTexture(Rect position, Texture image) =>
            DrawTextureWithTexCoords(position, image, new Rect(0, 0, 1, 1));

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            if (!image) return;   // nothing to draw
            Record("texture", null, ToScreen(position), image);
        }

        public static string TextField(Rect position, string text) => Field(position, text, null, null);
        public static string TextArea(Rect position, string text, GUIStyle style) => Field(position, text, null, style);
        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) =>
            Field(position, password, maskChar, style);

        /// <summary>A text field is drawn with its text; nothing types into it here.</summary>
        static string Field(Rect position, string text, char? mask, GUIStyle style)
        {
            text ??= "";
            string shown = mask.HasValue ? new string(mask.Value, text.Length) : text;
            Record("field", shown, ToScreen(position), style?.normal?.background);
            return text;
        }

        /// <summary>
        /// Whether this control takes this frame's click: the pointer was released, press and
        /// release both lie in the visible part of rect, and no control drawn before took it.
        /// </summary>
        static bool TakeClick(Rect screenRect)
        {
            if (clickTaken || !Input.GetMouseButtonUp(0)) return false;
            Rect live = Intersect(screenRect, area.clip);
            Vector3 press = Input.pressPosition, release = Input.mousePosition;
            if (!live.Contains(new Vector2(press.x, Screen.height - press.y)) ||
                !live.Contains(new Vector2(release.x, Screen.height - release.y)))
                return false;
            clickTaken = true;
            return true;
        }

        static void Record(string kind, string text, Rect r, Texture tex)
        {
            Rect seen = Intersect(r, area.clip);
            records.Add(new Drawn
            {
                kind = kind, text = text, rect = r,
                visible = seen.width > 0 && seen.height > 0,
                texture = tex ? tex.name : null
            });
        }

        static void Pop()
        {
            if (areas.Count == 0) throw new InvalidOperationException("GUI: End called without a matching Begin.");
            area = areas.Pop();
        }

        /// <summary>The rect moved by the group and scroll offsets, then taken through GUI.matrix.</summary>
        static Rect ToScreen(Rect r)
        {
            float x = r.x + area.offset.x, y = r.y + area.offset.y;
            Matrix4x4 m = matrix;
            Vector3 a = m.MultiplyPoint(new Vector3(x, y, 0)), b = m.MultiplyPoint(new Vector3(x + r.width, y, 0));
            Vector3 c = m.MultiplyPoint(new Vector3(x, y + r.height, 0)), d = m.MultiplyPoint(new Vector3(x + r.width, y + r.height, 0));
            float minX = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), maxX = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
            float minY = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), maxY = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        static Rect Intersect(Rect p, Rect q)
        {
            float x0 = Math.Max(p.xMin, q.xMin), y0 = Math.Max(p.yMin, q.yMin);
            float x1 = Math.Min(p.xMax, q.xMax), y1 = Math.Min(p.yMax, q.yMax);
            return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
        }
    }
}
