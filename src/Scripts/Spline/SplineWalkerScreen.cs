using UnityEngine;

namespace Scripts.Spline
{
    /// <summary>
    /// Moves its object along the spline in duration seconds and stops at the end.
    /// </summary>
    public class SplineWalkerScreen : MonoBehaviour
    {
        public float duration;
        public SplineWalkerMode mode;
        public BezierSpline spline;

        public float Progress { get; private set; }

        public void Update()
        {
            Progress = Mathf.Min(Progress + Time.deltaTime/duration, 1f);
            transform.position = spline.GetPoint(Progress);
        }
    }
}
