/*
 * SpecialItem1 picks Once when it starts a walker along its spline.
 */
namespace Scripts.Spline
{
    public enum SplineWalkerMode
    {
        Once
    }
}
