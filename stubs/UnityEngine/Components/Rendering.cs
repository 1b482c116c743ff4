// Stand-in for the Unity engine (Renderer family, Material, Shader, Texture, Texture2D, Sprite,
// TextMesh and LayerMask). Nothing is drawn: colours, textures, materials and settings are stored
// and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Every shader the game names is taken to be in the player: one Shader object per name.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Texture : Object
    {
        int m_Width;
        int m_Height;

        public int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;

        // A sprite with no picture behind it gets a blank texture of its own the first time.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D();
                    m_Texture.name = name;
                }
                return m_Texture;
            }
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Vector2 m_MainTextureOffset = Vector2.zero;
        Vector2 m_MainTextureScale = Vector2.one;

        // The copy a renderer makes for itself, as Unity's renderer.material does.
        internal Material CopyForRenderer()
        {
            Material copy = new Material();
            copy.name = name + " (Instance)";
            copy.m_Shader = m_Shader;
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Ints = new Dictionary<string, int>(m_Ints);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            copy.m_MainTextureOffset = m_MainTextureOffset;
            copy.m_MainTextureScale = m_MainTextureScale;
            return copy;
        }

        public Shader shader
        {
            get
            {
                if (m_Shader == null)
                    m_Shader = Shader.Find("Standard");
                return m_Shader;
            }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get
            {
                    Texture t;
                return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
            }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return m_MainTextureOffset; }
            set { m_MainTextureOffset = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return m_MainTextureScale; }
            set { m_MainTextureScale = value; }
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        // A colour never set reads as Unity's default for an unknown property, (0, 0, 0, 0).
        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetInt(string name, int value)
        {
            m_Ints[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        // The shader's properties are not known here; a property counts once it has been set.
        public bool HasProperty(string name)
        {
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name)
                || m_Ints.ContainsKey(name) || m_Textures.ContainsKey(name);
        }
    }

    public class Renderer : Component
    {
        Material m_Material;
        bool m_Enabled = true;
        // The material this renderer holds as its own. Not carried over to a copy made by
        // Instantiate, so the copy makes its own material the first time it is asked.
        readonly Material[] m_Own = new Material[1];

        // As Unity's renderer.material: the renderer's own material; a material it shares with
        // others (or none) is replaced by a copy of its own the first time it is asked for.
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                else if (!ReferenceEquals(m_Own[0], m_Material))
                    m_Material = m_Material.CopyForRenderer();
                m_Own[0] = m_Material;
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Own[0] = value;
            }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        float m_Time = 5;
        float m_StartWidth = 1;
        float m_EndWidth = 1;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public void SetPosition(int index, Vector3 position)
        {
            while (m_Positions.Count <= index)
                m_Positions.Add(Vector3.zero);
            m_Positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        string m_Text = "";
        Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        // Unity's built-in layers keep their numbers. The project's own layers (named in its
        // settings, which are not here) get the user layers 8 to 31 in the order first asked for;
        // -1 once those run out, as for an unknown layer.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
                return -1;
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer))
                    return layer;
                layer = 8 + (s_Layers.Count - 5);
                if (layer > 31)
                    return -1;
                s_Layers[layerName] = layer;
                return layer;
            }
        }
    }
}
