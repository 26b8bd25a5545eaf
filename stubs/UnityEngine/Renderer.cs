// Stand-in for the Unity engine: renderers, sprites, text meshes, meshes and materials (data holders; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Renderer : Behaviour
    {
        Material[] _materials = new Material[0];

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        /// <summary>
        /// Visibility here depends only on isActiveAndEnabled, whereas Unity reports whether any
        /// camera renders this renderer.
        /// </summary>
        public bool isVisible { get { return isActiveAndEnabled; } }
        public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
        public Material[] sharedMaterials { get { return _materials; } set { _materials = value; } }
        /// <summary>
        /// This getter returns the stored array itself, while Unity returns a new array of
        /// per-renderer material copies.
        /// </summary>
        public Material[] materials { get { return _materials; } set { _materials = value; } }

        /// <summary>
        /// Unlike Unity, reading material does not clone the shared material; it returns the same
        /// object as sharedMaterial, so edits reach every holder, and a new one is made only when
        /// the first slot is empty or null.
        /// </summary>
        public Material material
        {
            get
            {
                if (_materials.Length == 0 || _materials[0] == null)
                {
                    _materials = new[] { new Material((Shader)null) };
                }
                return _materials[0];
            }
            set { _materials = new[] { value }; }
        }

        protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Bounds b = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 c = local.min;
                    Vector3 s = local.size;
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) * s.x, ((i >> 1) & 1) * s.y, ((i >> 2) & 1) * s.z)));
                }
                return b;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        protected override Bounds LocalBounds { get { return sprite == null ? base.LocalBounds : sprite.bounds; } }
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                if (text != null)
                {
                    return text.LocalBounds;
                }
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];

        /// <summary>
        /// The getter returns the stored array, not a copy as Unity does, so writes into it skip
        /// the setter's bounds recalculation.
        /// </summary>
        public Vector3[] vertices { get { return _vertices; } set { _vertices = value; RecalculateBounds(); } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return _vertices.Length; } }

        /// <summary>
        /// Clear leaves normals and colors32 as they were, whereas Unity clears all vertex data.
        /// </summary>
        public void Clear() { _vertices = new Vector3[0]; uv = uv2 = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        /// <summary>
        /// Empty in this stub, so normals keep whatever was last assigned; Unity computes them from
        /// the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }
        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public float offsetZ { get; set; }
        public bool richText { get; set; } = true;
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// Size is estimated from character and line counts, not from font metrics as Unity does:
        /// "ab" at fontSize 0 and characterSize 1 gives h 1.6 and a 1.6 by 1.6 box, and UpperLeft
        /// (a 0) centers it at (0.8, -0.8).
        /// </summary>
        internal Bounds LocalBounds
        {
            get
            {
                string[] lines = (text ?? "").Split('\n');
                int longest = 0;
                foreach (string l in lines)
                {
                    longest = Math.Max(longest, l.Length);
                }
                float h = characterSize * (fontSize > 0 ? fontSize : 16) * 0.1f;
                Vector3 size = new Vector3(longest * h * 0.5f, lines.Length * h * lineSpacing, 0f);
                int a = (int)anchor;
                Vector3 center = new Vector3((1 - a % 3) * size.x * 0.5f, (a / 3 - 1) * size.y * 0.5f, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; } = new Rect(0f, 0f, 100f, 100f);
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; } = new Vector2(50f, 50f);
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                border = border
            };
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Shader : Object
    {
        /// <summary>
        /// Find always returns a new shader; Unity returns null when no such shader exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> _properties = new System.Collections.Generic.Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; _properties = new System.Collections.Generic.Dictionary<string, object>(source._properties); renderQueue = source.renderQueue; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(string key, T fallback) { object v; return _properties.TryGetValue(key, out v) ? (T)v : fallback; }

        /// <summary>
        /// Always true here; Unity answers from the shader.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { _properties[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetVector(string name, Vector4 value) { _properties[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { _properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { _properties[name + "_ST_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_Offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { _properties[name + "_ST_Scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST_Scale", Vector2.one); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m._properties) { _properties[p.Key] = p.Value; } }
    }

    public class Font : Object
    {
        public Material material { get; set; } = new Material((Shader)null);
        public int fontSize { get; set; } = 16;
        public int lineHeight { get { return fontSize; } }
        public bool dynamic { get { return true; } }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }
}
