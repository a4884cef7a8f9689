// A plain stand-in for the Unity engine, so that the game's scripts build and run here:
// sounds and pictures are blank placeholders with a name, and ToString tells what is seen or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only raises the flag, which stays up until Stop; in Unity isPlaying turns false by
        /// itself when a clip that does not loop reaches its end.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public override string ToString() =>
            $"sound {clip?.name ?? "none"} {(isPlaying ? "playing" : "stopped")}, volume {volume:0.##}, pitch {pitch:0.##}{(loop ? ", loop" : "")}";
    }

    public class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var scale) ? scale : new Vector2(1, 1);
        public void SetInt(string name, int value) => ints[name] = value;
        public int GetInt(string name) => ints.TryGetValue(name, out var value) ? value : 0;

        public override string ToString() =>
            $"texture {(textures.TryGetValue("_MainTex", out var texture) ? texture.name : "none")}, scale {GetTextureScale("_MainTex")}, scroll {GetInt("_ScrollXSpeed")}";
    }

    public class Renderer : Component
    {
        public Material material { get; } = new Material();

        public override string ToString() => material.ToString();
    }

    public class SpriteRenderer : Renderer
    {
        public bool flipX { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1);
        public int sortingOrder { get; set; }

        public override string ToString() => $"sprite {(flipX ? "flipped" : "unflipped")}, {color}, order {sortingOrder}";
    }
}
