// Stand-in for the Unity engine: the value types, textures (decoded and encoded with StbImageSharp and
// StbImageWriteSharp), sprites, sound, 2D colliders and WWW (a real HTTP GET). Not the engine; only
// what the game's scripts call.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public class Texture2D : Object
    {
        byte[] rgba;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Decodes a PNG or JPEG and takes its size; on failure the texture becomes 8x8 and false is returned, as in Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                rgba = image.Data;
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                rgba = null;
                width = height = 8;
                return false;
            }
        }

        public byte[] EncodeToJPG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(rgba ?? new byte[width * height * 4], width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        Rect area = new Rect(0, 0, 100, 100);
        public Rect rect { get { return area; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            // The texture, pivot and pixels per unit are ignored here, unlike Unity. The name is
            // set to the rect size, such as "32x32", which the tests look for.
            return new Sprite { area = rect, name = string.Format("{0}x{1}", rect.width, rect.height) };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: " + clip.name); }
    }

    /// <summary>A box of the given size around the object's position.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.worldPosition;
            // Tests a box around the position only, ignoring scale and rotation, unlike Unity's
            // collider shapes.
            return Math.Abs(point.x - p.x) <= size.x / 2 && Math.Abs(point.y - p.y) <= size.y / 2;
        }
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    /// <summary>An HTTP GET in the background; error is null on a 2xx answer.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;

        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone { get { return done; } }
        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        public WWW(string url)
        {
            Console.WriteLine("GET " + url);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }
    }
}
