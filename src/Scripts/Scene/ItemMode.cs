namespace Scripts.Scene
{
    /// <summary>
    /// How the item list names the sets: by word labels or by silhouettes.
    /// </summary>
    public enum ItemMode
    {
        Word,
        Silhouette
    }
}
