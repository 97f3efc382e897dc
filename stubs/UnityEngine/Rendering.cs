// Stand-in for Unity's rendering types (Camera, renderers, sprites, materials, meshes, textures, Gizmos, GUILayout): they hold state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// WorldToViewportPoint always projects orthographically, whereas Unity uses a perspective
    /// projection when the camera is not orthographic. Render and the other drawing calls leave all
    /// pixels untouched.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private float m_Depth;
        [SerializeField] private RenderTexture m_TargetTexture;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        float aspect => (float)pixelWidth / pixelHeight;

        // The first active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        // Orthographic projection: the view is 2*size high and 2*size*aspect wide around the camera.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = 2f * m_OrthographicSize;
            return new Vector3(v.x / (h * aspect) + 0.5f, v.y / h + 0.5f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public void Render() { }
    }

    public class Renderer : Component
    {
        static readonly List<string> sortingLayers = new List<string> { "Default" };

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        /// <summary>
        /// This returns the shared material, unlike Unity, which makes a copy for this renderer on
        /// first access.
        /// </summary>
        public Material material { get => m_Material; set => m_Material = value; }

        // Layer names get ids in the order first seen; "Default" is 0.
        public string sortingLayerName
        {
            get => m_SortingLayerID >= 0 && m_SortingLayerID < sortingLayers.Count ? sortingLayers[m_SortingLayerID] : "";
            // An unknown name adds a new layer with the next index. In Unity, layers come only
            // from the project settings, and IDs are unique values, not indices.
            set
            {
                int id = sortingLayers.IndexOf(value);
                if (id < 0)
                {
                    sortingLayers.Add(value);
                    id = sortingLayers.Count - 1;
                }
                m_SortingLayerID = id;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;

        public float time { get => m_Time; set => m_Time = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }

        public void Clear() { }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
    }

    // A plain named asset; the host may make one with new Sprite(name).
    public sealed class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }

        /// <summary>
        /// This is always 0, unlike Unity, which counts the sprite's physics shapes.
        /// </summary>
        public int GetPhysicsShapeCount() => 0;

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape)
        {
            physicsShape.Clear();
            return 0;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Color color { get; set; } = Color.white;

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
        public void MarkRestoreExpected() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        /// <summary>
        /// This always returns false, as no click ever happens.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }
}

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker { }
}
