// Stands in for the engine's asset types (Sprite, Texture, Texture2D, Material, Shader, TextAsset). There
// is no art here: assets are blank placeholders that keep their size, colour and bytes.
using System;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The encoded image the texture was loaded from.</summary>
        public byte[] encoded { get; private set; }

        /// <summary>Keeps the bytes and reads the size from a PNG header; other formats keep 0 x 0.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            encoded = data;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte) 'P' && data[2] == (byte) 'N' &&
                data[3] == (byte) 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }

            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text) => _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);

        public string text => Encoding.UTF8.GetString(_bytes);
        public byte[] bytes => _bytes;
    }
}
