namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// How a campaign level is lost.
    /// </summary>
    public enum LoseCondition
    {
        DESTROY_CASTLE,
        LOSE_ALL_TROOPS
    }
}
