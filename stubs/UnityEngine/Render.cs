// Stand-in for the Unity engine (not rebuilt): rendering as data with no drawing (renderers, materials, meshes,
// particles, lights, textures, graphics tier and quality level).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Rendering types that only hold their values, with nothing ever drawn. Material and mesh
    /// accessors give each owner its own copy on first use.
    /// </summary>
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mip flag are dropped, so this gives the same texture as the two-argument
        /// constructor.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Both do nothing here, so no pixels ever reach the texture, unlike Unity, which copies
        /// from the screen and uploads on Apply.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A blank (black) RGB image of the texture's size.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true)) z.Write(new byte[(width * 3 + 1) * height]);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(MemoryStream png, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
            png.Write(b);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Renderer Owner;

        /// <summary>
        /// The shader argument is ignored, whereas a Unity material keeps it.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] Materials = new Material[0];

        // The renderer's own copy of material i, made on first use as Unity does.
        Material Instance(int i)
        {
            if (Materials[i] != null && Materials[i].Owner != this)
                Materials[i] = new Material(Materials[i]) { name = Materials[i].name + " (Instance)", Owner = this };
            return Materials[i];
        }

        public Material sharedMaterial
        {
            get { return Materials.Length > 0 ? Materials[0] : null; }
            set { if (Materials.Length == 0) Materials = new Material[1]; Materials[0] = value; }
        }
        public Material material { get { return Materials.Length > 0 ? Instance(0) : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < Materials.Length; i++) Instance(i); return (Material[])Materials.Clone(); }
            set { Materials = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] Positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { Positions[index] = position; }
    }

    public class Mesh : Object
    {
        Vector3[] Vertices = new Vector3[0];
        internal MeshFilter Owner;
        public Vector3[] vertices { get { return (Vector3[])Vertices.Clone(); } set { Vertices = (Vector3[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // The filter's own copy of its mesh, made on first use as Unity does.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.Owner != this) sharedMesh = new Mesh { name = sharedMesh.name + " Instance", vertices = sharedMesh.vertices, Owner = this };
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // The modules are handles onto their system: a copy writes through to it.
        public struct EmissionModule
        {
            internal ParticleSystem System;
            public bool enabled { get { return System.EmissionEnabled; } set { System.EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return System.Rate; } set { System.Rate = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem System;
            public MinMaxGradient startColor { get { return System.StartColor; } set { System.StartColor = value; } }
        }

        internal bool EmissionEnabled = true;
        internal MinMaxCurve Rate = 10f;
        internal MinMaxGradient StartColor = Color.white;
        bool Playing = true;

        public EmissionModule emission { get { return new EmissionModule { System = this }; } }
        public MainModule main { get { return new MainModule { System = this }; } }
        public bool isPlaying { get { return Playing; } }
        /// <summary>
        /// withChildren is ignored here; Unity also plays or stops the child systems.
        /// </summary>
        public void Play(bool withChildren = true) { Playing = true; }
        public void Stop(bool withChildren = true) { Playing = false; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public static class Graphics
    {
        // The device's tier; the host or a test may set it before the scene loads.
        public static Rendering.GraphicsTier activeTier = Rendering.GraphicsTier.Tier3;
    }

    public static class QualitySettings
    {
        static int Level = 1;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { Level = index; }
        public static int GetQualityLevel() { return Level; }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing here, while Unity merges the root's static children into batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
