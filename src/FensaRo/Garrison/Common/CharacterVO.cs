namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Hero voice lines; SoundManager uses the names as the sound switch values.
    /// </summary>
    public enum CharacterVO
    {
        SELECT,
        MOVE,
        ATTACK,
        SPAWN
    }
}
