// A small working replacement of the path asset the game uses (PathCreation), which no registry
// serves: a path is a polyline through its points, measured in its own units and placed in the
// world by a position and a uniform scale, as a scene's transform places a path.
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop
    }

    public class PathCreator
    {
        public VertexPath path;

        public PathCreator(VertexPath path)
        {
            this.path = path;
        }
    }

    public class VertexPath
    {
        Vector3[] points;
        Vector3 position;
        float scale;
        // distances[i] is the length of the polyline up to points[i].
        float[] distances;
        public float length;

        public VertexPath(Vector3[] points, Vector3 position, float scale)
        {
            this.points = points;
            this.position = position;
            this.scale = scale;
            distances = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                distances[i] = distances[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            }
            length = distances[points.Length - 1];
        }

        public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction endOfPathInstruction)
        {
            int i = Segment(ref distance);
            float t = (distance - distances[i]) / (distances[i + 1] - distances[i]);
            return position + (points[i] + (points[i + 1] - points[i]) * t) * scale;
        }

        // Loop wraps the distance around the length; returns the segment that holds it.
        int Segment(ref float distance)
        {
            distance %= length;
            if (distance < 0)
            {
                distance += length;
            }
            int i = 0;
            while (i < points.Length - 2 && distances[i + 1] <= distance)
            {
                i++;
            }
            return i;
        }
    }
}
