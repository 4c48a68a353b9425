// Stand-in for Unity's engine (no rendering, no audio output, no window):
// meshes hold what they are given and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }
}

namespace UnityEngine.UI
{
    // Empty: the game only names this namespace in using directives.
}

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Mesh
    {
        public UnityEngine.Rendering.IndexFormat indexFormat = UnityEngine.Rendering.IndexFormat.UInt16;

        // Copies of what the game last set.
        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<int> triangles = new List<int>();
        private readonly List<Color> colors = new List<Color>();

        public int vertexCount => vertices.Count;

        /// <summary>
        /// Does nothing here, whereas in Unity it marks the mesh as one that will be updated often.
        /// </summary>
        public void MarkDynamic()
        {
        }

        public void Clear()
        {
            vertices.Clear();
            triangles.Clear();
            colors.Clear();
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices.Clear();
            vertices.AddRange(inVertices);
        }

        /// <summary>
        /// The submesh argument is ignored and no index is checked against the vertex count,
        /// whereas Unity sets only that submesh and rejects indices past the vertices.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            triangles.Clear();
            triangles.AddRange(inTriangles);
        }

        public void SetColors(List<Color> inColors)
        {
            colors.Clear();
            colors.AddRange(inColors);
        }

        // No renderer, so no normals.
        public void RecalculateNormals()
        {
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }
}
