/*
 * Declares an interface with no members, so implementing it needs no code.
 */
namespace Scripts.UI
{
    public interface ILayout
    {
    }
}
