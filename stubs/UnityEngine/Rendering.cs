// Stand-in for UnityEngine's rendering data (Mesh, MeshFilter, Renderer, MeshRenderer, SpriteRenderer, Material, Shader, Texture, Texture2D, TextAsset): data only, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    // Arrays are copied in and out, as Unity does.
    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = (int[])value.Clone(); } }

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0];
        }

        // Each vertex gets the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                Vector3 f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]).normalized;
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Reading mesh here hands back the shared mesh itself, whereas Unity's first read gives a
        /// copy that belongs to this filter alone, so a change made here reaches every filter that
        /// shares the mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // The first read makes a copy of the shared material that belongs to this renderer alone (a clone makes its own).
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.m_owner != this)
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)", m_owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader here, created on first request and reused after, unlike
            // Unity, which returns null for a shader it cannot find.
            if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture> { { "_MainTex", null } };
        internal Renderer m_owner;
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        // Every material here has _Color and _MainTex; other properties exist once set.
        public bool HasProperty(string property) { return m_colors.ContainsKey(property) || m_textures.ContainsKey(property); }
        public Color GetColor(string property) { return m_colors.TryGetValue(property, out Color c) ? c : Color.clear; }
        public void SetColor(string property, Color c) { m_colors[property] = c; }
        public Texture GetTexture(string property) { return m_textures.TryGetValue(property, out Texture t) ? t : null; }
        public void SetTexture(string property, Texture t) { m_textures[property] = t; }
    }

    public class Texture : Object
    {
        protected int m_width, m_height;
        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
    }

    // Pixels are kept row by row from the bottom of the image up, as Unity numbers them.
    public class Texture2D : Texture
    {
        Color32[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color32[width * height];
        }

        internal static Texture2D FromFile(string file)
        {
            ImageResult img = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
            var t = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int s = ((img.Height - 1 - y) * img.Width + x) * 4;
                    t.m_pixels[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return t;
        }

        public Color[] GetPixels()
        {
            var c = new Color[m_pixels.Length];
            for (int i = 0; i < c.Length; i++) c[i] = m_pixels[i];
            return c;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        string m_text;

        public TextAsset(string text) { m_text = text; m_bytes = Encoding.UTF8.GetBytes(text); }
        TextAsset(byte[] bytes) { m_bytes = bytes; }

        internal static TextAsset FromFile(string file) { return new TextAsset(File.ReadAllBytes(file)); }

        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

        // Decoded as UTF-8 (or as the byte order mark says), without the mark.
        public string text
        {
            get
            {
                if (m_text == null)
                    using (var r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) m_text = r.ReadToEnd();
                return m_text;
            }
        }
    }
}
