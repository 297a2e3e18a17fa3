// Stand-in for the Unity engine's rendering, plain: nothing is drawn; the host says what is on
// screen (Engine.SetVisible). Camera maps screen points to the world as a perspective camera does.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal bool m_Visible;
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;
        public bool isVisible { get { return m_Visible; } }
        /// <summary>
        /// Bounds here are a box at the position sized by the world scale, whereas Unity sizes a
        /// renderer's bounds from the sprite or mesh it draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>The filter's mesh: setting it sets the shared mesh.</summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader argument is dropped in this stub; Unity's material keeps it as its shader.
        /// </summary>
        public Material(Shader shader) { }
        public Texture mainTexture;
    }

    public enum TextureFormat { ARGB32, RGBA32, RGB24 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = false)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }
        public void Apply() { }

        /// <summary>Decodes a PNG or JPG picture; false when the bytes are not one.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                m_Pixels = new Color[width * height];
                for (int i = 0; i < m_Pixels.Length; i++)
                {
                    byte[] d = image.Data;
                    m_Pixels[(height - 1 - i / width) * width + i % width] = new Color32(d[4 * i], d[4 * i + 1], d[4 * i + 2], d[4 * i + 3]);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Find<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Screen x and y, z the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * h * aspect, (p.y / Screen.height * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }
    }
}
