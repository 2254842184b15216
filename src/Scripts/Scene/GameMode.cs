/*
 * Names the three modes; BlitzGameMode and UnlimitedGameMode both extend RelaxedGameMode.
 */
namespace Scripts.Scene
{
    public enum GameMode
    {
        Relaxed,
        Blitz,
        Unlimited
    }
}
