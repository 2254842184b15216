/*
 * Item.SetIsEnabled sets this, always false for items already found.
 */
namespace Scripts.Scene
{
    public interface ISelectableBy
    {
        bool IsEnabled { get; set; }
    }
}
