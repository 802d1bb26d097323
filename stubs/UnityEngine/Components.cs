// Stand-in for the Unity engine (UnityEngine): rendering, sound and animation types as plain values (nothing is drawn or played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.Walk(false))
                {
                    Camera c = g.tag == "MainCamera" ? g.GetComponent<Camera>() : null;
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Texture : Object { }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        // A blank 1x1 PNG (the screenshots' too).
        internal static readonly byte[] Png = System.Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Every texture encodes to the same blank 1x1 image whatever its size or the pixels read
        /// into it, unlike Unity, which encodes the texture's own pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return (byte[])Png.Clone(); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
        public static RenderTexture active { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Material() { }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Mesh : Object
    {
        public int subMeshCount { get; internal set; } = 1;
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];

        // Each instance brings its mesh's bone weights as they are: their bone indices are not moved.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
            List<BoneWeight> weights = new List<BoneWeight>();
            foreach (CombineInstance c in combine) weights.AddRange(c.mesh.boneWeights);
            boneWeights = weights.ToArray();
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public class Renderer : Component
    {
        internal Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity's Renderer.material and materials give the renderer its own copies on first
        /// access. Here they hand back the shared materials themselves, so a change made through
        /// them reaches every renderer that uses the material.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; } = new Mesh();
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        internal int plays;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public void Play() { plays++; }
    }

    public class Animation : Behaviour
    {
        internal int plays;
        /// <summary>
        /// Always counts the play and returns true here, unlike Unity, which returns false when
        /// there is no clip to play.
        /// </summary>
        public bool Play() { plays++; return true; }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
    }

    public class Animator : Behaviour
    {
        internal string state = "";
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }
}
