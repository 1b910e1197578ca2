// Stand-in for the Unity engine's assets and built-in components (textures, sprites, fonts, audio,
// materials, meshes, renderers, Animator, AudioSource, ParticleSystem, Camera, colliders, GL) and
// the inspector attributes. They hold what is set on them and render or play nothing; the
// Camera's world/screen/viewport conversions are real math.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    // ---- inspector and script attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    // ---- assets ----
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
    }

    public struct CharacterInfo
    {
        public int index, advance, minX, maxX, minY, maxY, glyphWidth, glyphHeight, bearing;
        public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
    }

    /// A font: a fixed-size glyph per character (no real glyph data), and the material it draws with.
    public class Font : Object
    {
        public Material material { get; set; }
        public int fontSize { get; set; } = 16;

        public bool GetCharacterInfo(char ch, out CharacterInfo info) => GetCharacterInfo(ch, out info, 0);
        /// <summary>
        /// Unity answers false for a character not yet requested into the font texture; this stub
        /// always answers true, with a glyph half the size wide and the size tall (size 20: advance
        /// 10, height 20).
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            int s = size > 0 ? size : fontSize;
            info = new CharacterInfo { index = ch, advance = s / 2, minX = 0, maxX = s / 2, minY = 0, maxY = s, glyphWidth = s / 2, glyphHeight = s };
            return true;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        readonly byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Text = text; m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string text, byte[] bytes) { m_Text = text; m_Bytes = bytes; }
        public string text => m_Text;
        public byte[] bytes => m_Bytes;
        public override string ToString() => m_Text;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find; this stub makes a new shader for any
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only shader, color, main texture and name; values set with SetInt, SetColor or
        /// SetTexture are not carried over, unlike Unity's copy.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Unity's mainTexture is the _MainTex property; here setting mainTexture leaves
        /// GetTexture("_MainTex") unchanged, though SetTexture("_MainTex", ...) does update
        /// mainTexture.
        /// </summary>
        public Texture mainTexture { get; set; }
        readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
        /// Activates a pass for immediate-mode drawing; there is nothing to draw with.
        public bool SetPass(int pass) => true;
        public void SetInt(string name, int value) => properties[name] = value;
        public void SetColor(string name, Color value) { properties[name] = value; if (name == "_Color") color = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; if (name == "_MainTex") mainTexture = value; }
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetTextureOffset(string name, Vector2 value) => properties[name + "_ST_offset"] = value;
        public void SetTextureScale(string name, Vector2 value) => properties[name + "_ST_scale"] = value;
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object
    {
        readonly System.Collections.Generic.List<(int[] indices, MeshTopology topology)> subMeshes = new System.Collections.Generic.List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };
        /// <summary>
        /// Unity's vertices and triangles getters return copies; these return the stored arrays, so
        /// writing into them changes the mesh. GetIndices does return a copy.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get => subMeshes[0].indices; set => subMeshes[0] = (value ?? new int[0], MeshTopology.Triangles); }
        public int subMeshCount
        {
            get => subMeshes.Count;
            set { while (subMeshes.Count < value) subMeshes.Add((new int[0], MeshTopology.Triangles)); while (subMeshes.Count > value && value > 0) subMeshes.RemoveAt(subMeshes.Count - 1); }
        }
        public void SetTriangles(int[] tris, int submesh) => subMeshes[submesh] = (tris ?? new int[0], MeshTopology.Triangles);
        public void SetTriangles(System.Collections.Generic.List<int> tris, int submesh) => SetTriangles(tris.ToArray(), submesh);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => subMeshes[submesh] = (indices ?? new int[0], topology);
        public int[] GetIndices(int submesh) => (int[])subMeshes[submesh].indices.Clone();
        public MeshTopology GetTopology(int submesh) => subMeshes[submesh].topology;
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Color[] colors { get; set; } = new Color[0];
        public void Clear() { vertices = new Vector3[0]; subMeshes.Clear(); subMeshes.Add((new int[0], MeshTopology.Triangles)); uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; }
    }

    // ---- rendering ----
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material material
        {
            // Unity gives the renderer its own copy of the material the first time material or
            // materials is read; here material and sharedMaterial are the same object, so changing
            // it reaches every renderer that shares it.
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public int sortingOrder { get; set; }
        /// The world-space box: the mesh's vertices (a unit box without a mesh) through the transform.
        public Bounds bounds
        {
            get
            {
                Vector3[] v = GetComponent<MeshFilter>()?.mesh?.vertices;
                if (v == null || v.Length == 0)
                    v = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) };
                var b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
                foreach (var p in v) b.Encapsulate(transform.TransformPoint(p));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    /// <summary>
    /// Its bounds come from the inherited Renderer code (a MeshFilter's vertices or a unit box),
    /// not from the sprite's size as in Unity.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// As in Unity, reading mesh gives the filter a mesh of its own when it has none.
        public Mesh mesh { get => m_Mesh ?? (m_Mesh = new Mesh()); set => m_Mesh = value; }
        /// <summary>
        /// Unity's mesh getter also copies a mesh that was assigned through sharedMesh on first
        /// read; here mesh and sharedMesh return the same assigned object.
        /// </summary>
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class GUIElement : Behaviour { }
    public class GUIText : GUIElement
    {
        public string text;
    }

    /// Immediate-mode drawing: accepted and discarded.
    public static class GL
    {
        public const int LINES = 1, TRIANGLES = 4, QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;

        Matrix4x4? customProjection;
        /// The projection from the field of view (or orthographic size), aspect and clip planes, unless one is set.
        public Matrix4x4 projectionMatrix
        {
            get => customProjection ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => customProjection = value;
        }
        public void ResetProjectionMatrix() => customProjection = null;

        /// The ray from the camera through a viewport point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            Vector3 through = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, through - transform.position);
        }

        /// The first enabled camera tagged "MainCamera".
        public static Camera main
            => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        /// The camera rendering now; with no render loop, the main camera.
        public static Camera current => main;

        public int pixelWidth => Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => Mathf.RoundToInt(Screen.height * rect.height);
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float hx, hy;
            if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
                hy = t; hx = t * aspect;
            }
            float nx = hx == 0f ? 0f : l.x / hx, ny = hy == 0f ? 0f : l.y / hy;
            return new Vector3(nx * 0.5f + 0.5f, ny * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hx, hy;
            if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
            else { float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z; hy = t; hx = t * aspect; }
            return ToWorld(new Vector3((position.x * 2f - 1f) * hx, (position.y * 2f - 1f) * hy, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
    }

    public struct Ray
    {
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    // ---- physics shapes (no simulation) ----
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// The world-space box around the collider: a unit box scaled by the transform. Empty
        /// (at the origin) while the collider is disabled or its object inactive, as in Unity.
        public virtual Bounds bounds => WorldBounds(Vector3.zero, Vector3.one);

        protected Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
            var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
            }
            return b;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => WorldBounds(center, size);
    }

    // ---- animation, audio, particles ----
    public class RuntimeAnimatorController : Object { }

    /// Holds its parameters and the state asked for; plays no animation.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public int playingHash { get; private set; }
        public float playingTime { get; private set; }

        /// Unity's hash of a state or parameter name.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }
        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { playingHash = stateNameHash; playingTime = normalizedTime; }
        /// <summary>
        /// Unity blends into the state over transitionDuration; here the state is entered at once
        /// and the duration is ignored.
        /// </summary>
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = 0f) => Play(stateNameHash, layer, normalizedTime);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => floats.TryGetValue(StringToHash(name), out float v) ? v : 0f;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => bools.TryGetValue(StringToHash(name), out bool v) && v;
        /// <summary>
        /// Nothing consumes the trigger as a Unity transition would: it stays set, and
        /// GetBool(name) reads true, until SetBool clears it.
        /// </summary>
        public void SetTrigger(string name) => bools[StringToHash(name)] = true;
        public void Update(float deltaTime) { playingTime += deltaTime * speed; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool applyRootMotion { get; set; }
        /// Clips are not played: a state is complete as soon as it is entered.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(playingHash, 1f);
        /// There is no rig; the humanoid bones are not found.
        public Transform GetBoneTransform(HumanBodyBones bone) => null;
        /// <summary>
        /// Unity gives the humanoid's center of mass; with no rig this is the transform's position.
        /// </summary>
        public Vector3 bodyPosition => transform.position;
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(int hash, float normalizedTime) { shortNameHash = fullPathHash = hash; this.normalizedTime = normalizedTime; }
        public int shortNameHash { get; }
        public int fullPathHash { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum HumanBodyBones { Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head }

    /// Holds its clip and settings; plays no sound.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause: with no playback, a non-looping clip never
        /// ends as it does in Unity. PlayOneShot plays nothing and leaves isPlaying unchanged.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0f; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    /// Holds its play state; draws no particles.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        /// Loads the scene at the end of the frame, as Unity does.
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => Engine.RequestScene(-1, sceneName);
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the active scene just as a Single load
        /// does, unlike Unity, which keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static Scene GetActiveScene() => Engine.activeScene;
        /// <summary>
        /// Unloads nothing, and the returned operation is not tied to any work. sceneCount is fixed
        /// at 1 because only the active scene is tracked.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => new AsyncOperation();
        /// <summary>
        /// Unity loads over several frames and the operation reports the progress; here the load is
        /// requested just as LoadScene does, and the returned operation is not tied to it.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }
        public static int sceneCount => 1;
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage != null ? " " + userMessage : "")) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException("Assertion failed. Value was False", message); }
        public static void IsFalse(bool condition) => IsFalse(condition, null);
        public static void IsFalse(bool condition, string message) { if (condition) throw new AssertionException("Assertion failed. Value was True", message); }
        public static void IsNotNull(object value) => IsNotNull(value, null);
        public static void IsNotNull(object value, string message)
        {
            if (value == null || (value is Object o && o == null)) throw new AssertionException("Value was Null", message);
        }
        public static void IsNull(object value) => IsNull(value, null);
        public static void IsNull(object value, string message)
        {
            if (!(value == null || (value is Object o && o == null))) throw new AssertionException("Value was not Null", message);
        }
        public static void AreEqual<T>(T expected, T actual) => AreEqual(expected, actual, null);
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
                throw new AssertionException("Values are not equal. Expected: " + expected + " == " + actual, message);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
}

namespace UnityEngine.Networking
{
    /// Present so that the namespace exists for the files that import it; nothing calls it.
    public class UnityWebRequest { }
}
