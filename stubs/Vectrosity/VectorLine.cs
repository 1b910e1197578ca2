// Stand-in for the Vectrosity line-drawing library: a VectorLine holds its points, colour, width
// and text; drawing renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public string name;
        public List<Vector3> points3;
        public Texture texture;
        public float lineWidth;
        public Color color = Color.white;
        public string text;
        public bool drawn;

        public VectorLine(string name, List<Vector3> points, Texture texture, float width)
        {
            this.name = name;
            points3 = points;
            this.texture = texture;
            lineWidth = width;
        }

        public VectorLine(string name, Vector3[] points, Texture texture, float width)
            : this(name, new List<Vector3>(points), texture, width) { }

        /// Lays out a text as line segments at a position (kept as text here).
        public void MakeText(string text, Vector3 position, float size) { this.text = text; }

        public void Draw3D() { drawn = true; }
        public void Draw3DAuto() { drawn = true; }

        public static void Destroy(ref VectorLine line) { line = null; }
    }
}
