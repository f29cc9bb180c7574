// A stand-in for the Unity engine: engine objects, game objects and their components (transform,
// mesh, renderer, camera), materials, textures and text assets, holding only what the game's
// scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. As in the engine, a destroyed object compares equal to null
    /// and tests false.
    /// </summary>
    public class Object
    {
        static int lastInstanceId;
        readonly int instanceId = ++lastInstanceId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? "";
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.OnDestroy();
        }

        internal virtual void OnDestroy() { destroyed = true; }

        /// <summary>A copy of a game object with copies of its components, placed at position and rotation.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject source))
                throw new NotSupportedException("Only game objects can be instantiated here.");
            GameObject copy = GameObject.Copy(source);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => instanceId;
    }

    public enum Space { World = 0, Self = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this(true) { }

        GameObject(bool withTransform)
        {
            name = "New Game Object";
            if (withTransform) Attach(new Transform());
        }

        public Transform transform => components.Count > 0 ? components[0] as Transform : null;
        public Renderer renderer => GetComponent<Renderer>();

        /// <summary>The first component that is a T, or null.</summary>
        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            if (destroyed) throw new InvalidOperationException("The game object has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(typeof(T)) && transform != null) return null;
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            c.OnAttach();
        }

        internal void Detach(Component c) => components.Remove(c);

        // Destroying a game object destroys its components and its children, and takes it out of
        // its parent.
        internal override void OnDestroy()
        {
            base.OnDestroy();
            Transform t = transform;
            if (t != null)
            {
                foreach (Transform child in t.children.ToArray()) Destroy(child.gameObject);
                t.parent = null;
            }
            foreach (Component c in components) c.destroyed = true;
            components.Clear();
        }

        /// <summary>A copy of the object and, under its transform, copies of its children.</summary>
        internal static GameObject Copy(GameObject source)
        {
            var copy = new GameObject(false) { name = source.name };
            foreach (Component c in source.components) copy.Attach(c.CopyFor());
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject);
                childCopy.transform.SetParentKeepLocal(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public T GetComponent<T>() where T : Component => owner?.GetComponent<T>();

        internal virtual void OnAttach() { }

        /// <summary>A copy of this component for a copied game object.</summary>
        internal virtual Component CopyFor()
        {
            var c = (Component)MemberwiseClone();
            c.owner = null;
            return c;
        }

        internal override void OnDestroy()
        {
            if (this is Transform) return;   // a transform goes only with its game object
            base.OnDestroy();
            owner?.Detach(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position, rotation and scale, relative to the parent when there is one: the world position
    /// is the parent's transform applied to the local position.
    /// </summary>
    public class Transform : Component
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = new Vector3(1, 1, 1);
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set
            {
                // Stored as a unit quaternion; an all-zero one becomes no rotation.
                Quaternion q = Quaternion.Normalized(value);
                localRot = parentTransform == null ? q : Quaternion.Normalized(Quaternion.Inverse(parentTransform.rotation) * q);
            }
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                for (Transform p = value; p != null; p = p.parentTransform)
                    if (ReferenceEquals(p, this)) return;   // would make a loop
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                SetParentKeepLocal(value);
                position = pos;
                rotation = rot;
                localScl = parentTransform == null ? scale : Divide(scale, parentTransform.lossyScale);
            }
        }

        internal void SetParentKeepLocal(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        internal Vector3 lossyScale =>
            parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        /// <summary>Rotates by angle degrees around axis, given in this object's frame (Self) or the world's.</summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                localRot = Quaternion.Normalized(localRot * q);
            else
                rotation = q * rotation;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            return Divide(Quaternion.Inverse(localRot) * (inParent - localPos), localScl);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        internal override Component CopyFor()
        {
            var t = (Transform)base.CopyFor();
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class Renderer : Component
    {
        static readonly List<Renderer> all = new List<Renderer>();
        Material instance;

        /// <summary>The renderers on live game objects, in the order they were made: what the engine draws from.</summary>
        public static IReadOnlyList<Renderer> live
        {
            get
            {
                all.RemoveAll(r => r.destroyed);
                return all;
            }
        }

        internal override void OnAttach() => all.Add(this);

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>
        /// This renderer's own material: on first use the shared material is copied, and the copy
        /// becomes the renderer's material, so changing it changes no other object.
        /// </summary>
        public Material material
        {
            get
            {
                if (sharedMaterial is null) return null;
                if (!ReferenceEquals(sharedMaterial, instance))
                {
                    instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = instance;
                }
                return instance;
            }
        }

        internal override Component CopyFor()
        {
            var r = (Renderer)base.CopyFor();
            r.instance = null;   // the copy shares the material until it asks for its own
            return r;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        Mesh instance;

        public Mesh sharedMesh { get; internal set; }

        /// <summary>
        /// This filter's own mesh: made when there is none, and copied when the filter holds a mesh
        /// that is shared with others.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!sharedMesh)
                    instance = sharedMesh = new Mesh();
                else if (!ReferenceEquals(sharedMesh, instance))
                    instance = sharedMesh = new Mesh(sharedMesh);
                return instance;
            }
        }

        internal override Component CopyFor()
        {
            var f = (MeshFilter)base.CopyFor();
            f.instance = null;   // the copy shares the mesh until it asks for its own
            return f;
        }
    }

    /// <summary>
    /// Vertex data. As in the engine, the getters hand out copies, and per-vertex arrays (uv,
    /// colors) are taken only when they have one entry per vertex and triangles only when every
    /// index names a vertex; anything else is refused and leaves the mesh as it was.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            verts = source.vertices; uvs = source.uv; cols = source.colors; tris = source.triangles;
        }

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                if (v.Length != verts.Length)
                {
                    // A new vertex count drops per-vertex data and triangles that no longer fit.
                    if (uvs.Length != v.Length) uvs = new Vector2[0];
                    if (cols.Length != v.Length) cols = new Color[0];
                    if (Array.Exists(tris, i => i >= v.Length)) tris = new int[0];
                }
                verts = (Vector3[])v.Clone();
            }
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvs.Clone();
            set
            {
                Vector2[] v = value ?? new Vector2[0];
                if (v.Length == 0 || v.Length == verts.Length) uvs = (Vector2[])v.Clone();
                else Debug.Log("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            }
        }

        public Color[] colors
        {
            get => (Color[])cols.Clone();
            set
            {
                Color[] v = value ?? new Color[0];
                if (v.Length == 0 || v.Length == verts.Length) cols = (Color[])v.Clone();
                else Debug.Log("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            }
        }

        public int[] triangles
        {
            get => (int[])tris.Clone();
            set
            {
                int[] v = value ?? new int[0];
                if (v.Length % 3 == 0 && !Array.Exists(v, i => i < 0 || i >= verts.Length)) tris = (int[])v.Clone();
                else Debug.Log("Failed setting triangles. Some indices are referencing out of bounds vertices.");
            }
        }

        /// <summary>Removes all vertex data and triangles.</summary>
        public void Clear()
        {
            verts = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0];
        }
    }

    public class Shader : Object
    {
        public Shader() { name = "Shader"; }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader)
        {
            name = shader?.name ?? "";
        }

        /// <summary>A copy of source: same texture and colour.</summary>
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }

    /// <summary>A texture the scripts fill; the stand-in draws no pixels, so it keeps none.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture size must be positive.");
            w = width; h = height;
        }

        internal Texture2D(string name, int width, int height) : this(width, height) { this.name = name; }

        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }
    }

    /// <summary>A text file from Resources.</summary>
    public class TextAsset : Object
    {
        public string text { get; }

        internal TextAsset(string name, string file)
        {
            this.name = name;
            text = Resources.ReadText(file);
        }

        public override string ToString() => text;
    }

    /// <summary>
    /// An orthographic camera looking along +z, one world unit per screen pixel, centred on its
    /// transform.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        /// <summary>The first enabled camera on a live game object.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                foreach (Camera c in all)
                    if (c.enabled && c.gameObject) return c;
                return null;
            }
        }

        internal override void OnAttach() => all.Add(this);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + p.x - Screen.width / 2f, c.y + p.y - Screen.height / 2f, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(w.x - c.x + Screen.width / 2f, w.y - c.y + Screen.height / 2f, w.z - c.z);
        }
    }
}
