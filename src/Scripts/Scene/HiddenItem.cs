namespace Scripts.Scene
{
    /// <summary>
    /// The scene's hidden "max"; it belongs to no set.
    /// </summary>
    public class HiddenItem : Item
    {
        public override void OnMouseDown()
        {
            IsFound = true;
            messageService.Send<HiddenItem>("OnHiddenItemClicked", this);
            StartCoroutine(FadeOut(0.5f));
        }
    }
}
