/*
 * Declares an interface with no members, so implementing it needs no code.
 */
namespace Scripts.Locale
{
    public interface ILocale
    {
    }
}
