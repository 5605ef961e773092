namespace FensaRo.Garrison.World
{
    /// <summary>
    /// What the profile editor edits; the value is the edit button's index.
    /// </summary>
    public enum EditMode
    {
        USERNAME,
        PHONE,
        EMAIL
    }
}
