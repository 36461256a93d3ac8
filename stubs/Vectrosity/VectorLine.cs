// Stand-in for Vectrosity's VectorLine: the line is an object of its own name that keeps the
// points drawn; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }
    public enum Joins { Weld }

    public class VectorLine
    {
        static readonly List<VectorLine> lines = new List<VectorLine>();
        readonly GameObject lineObject;
        readonly List<Vector3> points3;
        List<Vector3> drawn = new List<Vector3>();

        public static LineManager lineManager { get; } = new LineManager();
        public Color color;
        public int drawStart;
        public int drawEnd;

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            lineObject = new GameObject(name);
            points3 = points;
            lines.Add(this);
        }

        public void Draw3D() => drawn = points3.GetRange(drawStart, drawEnd - drawStart + 1);

        /// <summary>The stand-in's own: the drawn points of each line now shown.</summary>
        public static IEnumerable<List<Vector3>> Shown()
        {
            lines.RemoveAll(line => !line.lineObject);
            foreach (VectorLine line in lines)
                if (line.lineObject.activeInHierarchy) yield return line.drawn;
        }

        public class LineManager
        {
            /// <summary>Removes the line's object after that many seconds.</summary>
            public void AddLine(VectorLine line, Transform transform, float time) => Object.Destroy(line.lineObject, time);
        }
    }
}
