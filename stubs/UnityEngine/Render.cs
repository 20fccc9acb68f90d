// Stand-in for the 3D engine (not the engine itself): renderers, meshes and animation players.
// Nothing is drawn; they hold what the scripts set, and meshes hold their vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[1];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>One material slot for each submesh of the object's mesh.</summary>
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
        public Material sharedMaterial => m_Materials.Length > 0 ? m_Materials[0] : null;

        /// <summary>The first material slot.</summary>
        public Material material
        {
            get => sharedMaterial;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        /// <summary>World-aligned box round the vertices of the object's mesh; an empty box at its position without one.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null || mesh.vertices.Length == 0) return new Bounds { center = transform.position };
                var m = transform.localToWorldMatrix;
                Vector3 min = m.MultiplyPoint(mesh.vertices[0]), max = min;
                foreach (var v in mesh.vertices) { min = Vector3.Min(min, m.MultiplyPoint(v)); max = Vector3.Max(max, m.MultiplyPoint(v)); }
                return new Bounds { center = (min + max) * 0.5f, size = max - min };
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool ownMesh;

        /// <summary>This filter's own mesh: made on first use, as a new mesh or a copy of the shared one.</summary>
        public Mesh mesh
        {
            get
            {
                if (!ownMesh) sharedMesh = sharedMesh == null ? new Mesh() : new Mesh { name = sharedMesh.name, vertices = (Vector3[])sharedMesh.vertices.Clone() };
                ownMesh = true;
                return sharedMesh;
            }
        }
    }

    public sealed class Mesh : Object
    {
        internal Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];

        /// <summary>The parts drawn each with its own material slot; they share the vertices (no triangles are held).</summary>
        public int subMeshCount { get; set; } = 1;

        /// <summary>
        /// Replaces the vertices with those of each instance's mesh, moved by its matrix when useMatrices is set; with no
        /// triangles held, an instance of any submesh brings all its mesh's vertices.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var joined = new List<Vector3>();
            foreach (var part in combine)
                foreach (var v in part.mesh.vertices) joined.Add(useMatrices ? part.transform.MultiplyPoint(v) : v);
            vertices = joined.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>Records the state each layer is in (layer 0 for Play); read it with EngineHost.AnimatorState.</summary>
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public void Play(string stateName) => states[0] = stateName;

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => states[layer] = stateName;
    }

    /// <summary>Records the clip playing; read it with EngineHost.AnimationClip.</summary>
    public sealed class Animation : Behaviour
    {
        internal string clip;

        public void CrossFade(string animation, float fadeLength) => clip = animation;
    }
}
