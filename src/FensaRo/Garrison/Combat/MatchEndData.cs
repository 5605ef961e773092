namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// The result the match-end screen shows.
    /// </summary>
    public class MatchEndData
    {
        public bool isWinner;
    }
}
