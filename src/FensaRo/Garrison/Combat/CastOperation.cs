namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// How a skill button casts: at once, after choosing a target on the map, or after choosing a
    /// hero card.
    /// </summary>
    public enum CastOperation
    {
        ONE_TIME,
        CHOOSE_TARGET,
        CHOOSE_CARD
    }
}
