// Stand-in for the Unity engine: meshes, textures, materials, the camera and the animator, kept as data. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(vertices[triangles[i + 1]] - vertices[triangles[i]], vertices[triangles[i + 2]] - vertices[triangles[i]]);
                for (int k = 0; k < 3; k++) normals[triangles[i + k]] += n;
            }
            normals = normals.Select(n => n.normalized).ToArray();
        }
    }

    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Material : Object { public Texture2D mainTexture; }

    public class Renderer : Component { public Material sharedMaterial; }

    public class MeshRenderer : Renderer { }

    public class Texture2D : Object
    {
        public readonly int width, height;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, unlike Unity, where the
        /// texture's wrap mode decides and its default, Repeat, wraps them around.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[System.Math.Clamp(y, 0, height - 1) * width + System.Math.Clamp(x, 0, width - 1)];
        public void Apply() { }
    }

    // A plain perspective camera looking along its forward axis, over a screen of fixed size.
    public class Camera : Component
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1080;
        public float nearClipPlane = 0.3f, fieldOfView = 60;

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float tan = Mathf.Sin(fieldOfView / 2 * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView / 2 * Mathf.Deg2Rad);
            var local = new Vector3((2 * screen.x / ScreenWidth - 1) * tan * ScreenWidth / ScreenHeight, (2 * screen.y / ScreenHeight - 1) * tan, 1) * screen.z;
            return transform.position + transform.rotation * local;
        }
    }

    public class Animator : Component
    {
        /// <summary>Host: trigger name to method name, standing for the events of the clips that the trigger plays.</summary>
        public Dictionary<string, string> events = new Dictionary<string, string>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            // The mapped method is sent at once, when the trigger is set, unlike Unity, where
            // animation events fire as the clip plays.
            if (events.TryGetValue(name, out string method)) gameObject.SendMessage(method);
        }
    }
}
