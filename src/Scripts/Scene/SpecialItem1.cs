using System.Collections;
using Scripts.Spline;

namespace Scripts.Scene
{
    /// <summary>
    /// A shield: once clicked, the scene hands it a spline and it flies along it to the HUD shield,
    /// then reports OnSpecialItemComplete and disappears.
    /// </summary>
    public class SpecialItem1 : Item
    {
        public BezierSpline spline;

        public override void OnMouseDown()
        {
            IsFound = true;
            messageService.Send<SpecialItem1>("OnSpecialItemClicked", this);
            StartCoroutine(FlyToShield());
        }

        private IEnumerator FlyToShield()
        {
            var splineWalker = gameObject.AddComponent<SplineWalkerScreen>();
            splineWalker.duration = 1f;
            splineWalker.spline = spline;
            splineWalker.mode = SplineWalkerMode.Once;
            while (splineWalker.Progress < 1f)
            {
                yield return null;
            }
            messageService.Send("OnSpecialItemComplete");
            Destroy(spline.gameObject);
            gameObject.SetActive(false);
        }
    }
}
