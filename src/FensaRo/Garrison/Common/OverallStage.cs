namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Top-level stage of the game, switched by GameFlow.PushNext.
    /// </summary>
    public enum OverallStage
    {
        NA = 0,
        LOADING,
        WORLD,
        COMBAT
    }
}
