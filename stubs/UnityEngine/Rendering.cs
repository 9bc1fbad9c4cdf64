// Stand-in for the Unity engine's rendering: Renderer, Material, Shader, textures, Camera and GUIText, plain holders that draw nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Each renderer's own material, made from the shared one on first use as Unity does;
        // kept outside the fields so that a clone of the renderer makes its own.
        private static readonly ConditionalWeakTable<Renderer, Material> instances = new ConditionalWeakTable<Renderer, Material>();

        private Material sharedMaterial;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get
            {
                Material m;
                if (!instances.TryGetValue(this, out m))
                {
                    if (sharedMaterial != null)
                    {
                        m = new Material(sharedMaterial);
                        m.name = sharedMaterial.name + " (Instance)";
                    }
                    else
                    {
                        m = new Material((Shader)null);
                    }
                    instances.Add(this, m);
                }
                return m;
            }
            set
            {
                sharedMaterial = value;
                instances.AddOrUpdate(this, value);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class Shader : Object
    {
        public Shader()
        {
            name = "";
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
            name = source.name;
        }

        private Material() : this((Shader)null)
        {
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }

        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        private byte[] imageData;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
            name = "";
        }

        private Texture2D() : this(1, 1)
        {
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null || width <= 0 || height <= 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            // Out-of-range coordinates are always clamped to the edge here; Unity clamps or
            // repeats them by the texture's wrap mode, which is Repeat for a new Texture2D.
            x = Math.Min(Math.Max(x, 0), width - 1);
            y = Math.Min(Math.Max(y, 0), height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels != null && x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        // Keeps the bytes of a PNG or JPEG image; a PNG gives its size. Pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            bool png = data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
            bool jpeg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpeg)
            {
                return false;
            }
            // A JPEG keeps the texture's earlier width and height here, while Unity's LoadImage
            // resizes the texture to the image in both formats.
            imageData = data;
            if (png)
            {
                Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
            }
            return true;
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private void Resize(int w, int h)
        {
            width = Math.Max(w, 0);
            height = Math.Max(h, 0);
            pixels = new Color[width * height];
        }

        internal int ByteSize
        {
            get { return imageData != null ? imageData.Length : width * height * 4; }
        }
    }

    // An orthographic camera over the 800x480 screen: a screen point maps to the camera's plane
    // at orthographicSize world units per half screen height.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public float far { get; set; } = 1000f;

        public float pixelWidth
        {
            get { return Screen.width; }
        }

        public float pixelHeight
        {
            get { return Screen.height; }
        }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in allCameras)
                {
                    if (c.tag == "MainCamera")
                    {
                        return c;
                    }
                    // Unity returns null when no enabled camera has the MainCamera tag; this stub
                    // falls back to the first enabled camera found.
                    if (first == null)
                    {
                        first = c;
                    }
                }
                return first;
            }
        }

        public static Camera mainCamera
        {
            get { return main; }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> found = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
                {
                    if (c.enabled)
                    {
                        found.Add(c);
                    }
                }
                return found.ToArray();
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float unitsPerPixel = orthographicSize / (pixelHeight / 2f);
            Vector3 local = new Vector3((position.x - pixelWidth / 2f) * unitsPerPixel, (position.y - pixelHeight / 2f) * unitsPerPixel, 0f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * local, rotation * Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = (pixelHeight / 2f) / orthographicSize;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(pixelWidth / 2f + local.x * pixelsPerUnit, pixelHeight / 2f + local.y * pixelsPerUnit, local.z);
        }
    }

    public class GUIText : Behaviour
    {
        private Material textMaterial;

        public string text { get; set; } = "";

        public Material material
        {
            get
            {
                if (textMaterial == null)
                {
                    textMaterial = new Material((Shader)null);
                }
                return textMaterial;
            }
            set { textMaterial = value; }
        }
    }
}
