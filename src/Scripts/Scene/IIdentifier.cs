/*
 * Exposes a string Id; Item returns its GameObject name as this Id.
 */
namespace Scripts.Scene
{
    public interface IIdentifier
    {
        string Id { get; }
    }
}
