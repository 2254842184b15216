/*
 * Adds layouts and finds dialogs by id, as BalloonHelpManager does with "balloonhelp".
 */
namespace Scripts.UI
{
    public interface ILayoutManager
    {
        void AddLayout(Layout layout);

        Dialog GetDialog(string id);
    }
}
