// Stand-in for UnityEngine (Unity engine): Mesh, MeshFilter, Renderer, MeshRenderer, SpriteRenderer, Sprite. Not the engine; geometry kept and computed for real, nothing drawn.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        int[] _triangles = new int[0];
        public Bounds bounds;

        public Mesh() { name = ""; }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        bool SameSize(Array a, string what)
        {
            if (a == null || a.Length == 0 || a.Length == _vertices.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public int vertexCount { get { return _vertices.Length; } }

        // As in the engine, getters and setters copy the arrays.
        public Vector3[] vertices
        {
            get { return Copy(_vertices); }
            set
            {
                Vector3[] v = Copy(value);
                foreach (int i in _triangles)
                    if (i >= v.Length)
                    {
                        Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                        return;
                    }
                if (v.Length != _vertices.Length)
                {
                    // other channels no longer match: the engine drops them
                    if (_normals.Length != v.Length) _normals = new Vector3[0];
                    if (_uv.Length != v.Length) _uv = new Vector2[0];
                }
                _vertices = v;
            }
        }
        public Vector3[] normals { get { return Copy(_normals); } set { if (SameSize(value, "normals")) _normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(_uv); } set { if (SameSize(value, "uv")) _uv = Copy(value); } }

        public int[] triangles
        {
            get { return Copy(_triangles); }
            set
            {
                int[] t = Copy(value);
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                    if (i < 0 || i >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                _triangles = t;
                RecalculateBounds();   // the engine recomputes the bounds when triangles are set
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0];
            _triangles = new int[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Face normals weighted by face area, accumulated per vertex, normalized.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]); // length = 2 * area
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void Optimize() { }

        internal Mesh CloneInternal()
        {
            var m = new Mesh();
            m.name = name + " Instance";
            m._vertices = Copy(_vertices); m._normals = Copy(_normals); m._uv = Copy(_uv);
            m._triangles = Copy(_triangles);
            m.bounds = bounds;
            return m;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh _shared;
        int _instanceOwner;   // instance id of the filter whose own copy _shared is (a clone made by Instantiate is not it)
        bool _instanced { get { return _instanceOwner != 0 && _instanceOwner == GetInstanceID(); } set { _instanceOwner = value ? GetInstanceID() : 0; } }

        public Mesh sharedMesh
        {
            get { return _shared; }
            set { _shared = value; _instanced = false; }
        }

        // As in the engine: the first access makes an instance copy of the shared mesh (or a new mesh if none) and uses it.
        public Mesh mesh
        {
            get
            {
                if (_shared == null) { _shared = new Mesh(); _instanced = true; }
                else if (!_instanced) { _shared = _shared.CloneInternal(); _instanced = true; }
                return _shared;
            }
            set { _shared = value; _instanced = value != null; }
        }
    }

    public class Renderer : Component
    {
        // Arrays here are replaced, never changed in place, so clones made by Instantiate stay independent.
        [SerializeField] Material[] _materials = new Material[0];
        bool[] _instancedFlags = new bool[0];
        int _instanceOwner;   // instance id of the renderer the flags belong to (a clone made by Instantiate shares the materials, not their ownership)
        bool[] _instanced
        {
            get { if (_instanceOwner != GetInstanceID()) { _instancedFlags = new bool[_materials.Length]; _instanceOwner = GetInstanceID(); } return _instancedFlags; }
            set { _instancedFlags = value; _instanceOwner = GetInstanceID(); }
        }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { SetAt(0, value, false); }
        }

        // As in the engine: the first access gives this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (_materials.Length == 0) return null;
                Instance(0);
                return _materials[0];
            }
            set { SetAt(0, value, true); }
        }

        void SetAt(int i, Material m, bool instanced)
        {
            int n = Math.Max(_materials.Length, i + 1);
            var mats = new Material[n]; var inst = new bool[n];
            bool[] cur = _instanced;
            Array.Copy(_materials, mats, _materials.Length); Array.Copy(cur, inst, Math.Min(cur.Length, n));
            mats[i] = m; inst[i] = instanced;
            _materials = mats; _instanced = inst;
        }

        void Instance(int i)
        {
            bool[] f = _instanced;
            if ((i < f.Length && f[i]) || _materials[i] == null) return;
            var m = new Material(_materials[i]);
            m.name = _materials[i].name + " (Instance)";
            SetAt(i, m, true);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
        public Sprite() { name = ""; }
    }
}
