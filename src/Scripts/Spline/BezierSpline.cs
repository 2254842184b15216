using UnityEngine;

namespace Scripts.Spline
{
    /// <summary>
    /// Cubic Bezier curves joined end to end: points 0-3 make the first curve, 3-6 the next, and so
    /// on. Points are world positions.
    /// </summary>
    public class BezierSpline : MonoBehaviour
    {
        public Vector3[] points;

        public int ControlPointCount
        {
            get { return points.Length; }
        }

        public Vector3 GetControlPoint(int index)
        {
            return points[index];
        }

        /// <summary>
        /// Moving a curve end moves its handles with it, so the curve keeps its shape.
        /// </summary>
        public void SetControlPoint(int index, Vector3 point)
        {
            if (index%3 == 0)
            {
                var delta = point - points[index];
                if (index > 0)
                {
                    points[index - 1] += delta;
                }
                if (index + 1 < points.Length)
                {
                    points[index + 1] += delta;
                }
            }
            points[index] = point;
        }

        public Vector3 GetPoint(float t)
        {
            int i;
            if (t >= 1f)
            {
                t = 1f;
                i = points.Length - 4;
            }
            else
            {
                t = Mathf.Clamp01(t)*((points.Length - 1)/3);
                i = (int) t;
                t -= i;
                i *= 3;
            }
            var u = 1f - t;
            return u*u*u*points[i] + 3f*u*u*t*points[i + 1] + 3f*u*t*t*points[i + 2] + t*t*t*points[i + 3];
        }
    }
}
