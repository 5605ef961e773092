namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The stages of one combat scene that CombatManager.PushNext switches between.
    /// </summary>
    public enum CombatStage
    {
        NA,
        LOADING,
        FORMATION,
        GAMING,
        PAUSE_MENU,
        SETTINGS_MENU,
        MATCHEND,
        STATS,
        RECONNECT
    }
}
