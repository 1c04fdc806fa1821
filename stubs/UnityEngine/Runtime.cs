// Stand-in for Unity's rendering, physics, time, input and application classes (not Unity):
// nothing is drawn; textures hold pixels, colliders are boxes and rays are cast against them.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
        /// <summary>
        /// Both properties share one Material in this stub, so a change to material also changes
        /// sharedMaterial. In Unity, material gives the renderer its own copy.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) => Reinitialize(width, height);
        /// <summary>
        /// This stub ignores the format, the mipmap count and the linear flag.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height) { }

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        /// <summary>
        /// This stub does nothing here. In Unity, Apply uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>An 8-bit RGBA PNG, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, y);
                    foreach (float channel in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(channel) * 255));
                }
            }
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(zlib);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] buffer, int at, uint value)
        {
            for (int i = 0; i < 4; i++) buffer[at + i] = (byte)(value >> (24 - 8 * i));
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            var number = new byte[4];
            BigEndian(number, 0, (uint)data.Length);
            png.Write(number);
            png.Write(body);
            BigEndian(number, 0, ~crc);
            png.Write(number);
        }
    }

    public class Camera : Component
    {
        static Camera current;
        /// <summary>
        /// This stub gives the first camera that was enabled, whatever its tag. Unity gives the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => current;
        public float fieldOfView { get; set; } = 60;

        void OnEnable()
        {
            if (!current) current = this;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (2 * pos.x / Screen.width - 1) * tan * Screen.width / Screen.height;
            float y = (2 * pos.y / Screen.height - 1) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub reports a fixed 1920 by 1080. Unity reports the actual window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>A box: the unit cube of its transform.</summary>
    public class Collider : Component { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider that the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            hitInfo.distance = maxDistance;
            foreach (Collider box in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()))
            {
                Vector3 o = box.transform.InverseTransformPoint(ray.origin);
                Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                var face = Vector3.zero;
                for (int axis = 0; axis < 3; axis++)
                {
                    float start = axis == 0 ? o.x : axis == 1 ? o.y : o.z, step = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float t1 = (-0.5f - start) / step, t2 = (0.5f - start) / step;
                    if (step == 0 && Math.Abs(start) > 0.5f) near = float.PositiveInfinity;
                    if (step == 0) continue;
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        face = new Vector3(axis == 0 ? -Math.Sign(step) : 0, axis == 1 ? -Math.Sign(step) : 0, axis == 2 ? -Math.Sign(step) : 0);
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near < 0 || near > far || near >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, normal = box.transform.rotation * face, distance = near, collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KnightSimulation");

        /// <summary>The folder runs are saved in; the stand-in lets a host point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }

        public static event Action quitting;
        /// <summary>
        /// This stub only raises quitting. In Unity, Quit also ends the application.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Input
    {
        /// <summary>Set by the host, as the mouse would move it.</summary>
        public static Vector3 mousePosition { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>
        /// This stub ignores the mode. In Unity, Additive keeps the scenes that are already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(sceneName);
    }
}
