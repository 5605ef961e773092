namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Values of the animator integer parameter "state" that TroopAnimationManager sets.
    /// </summary>
    public enum AnimState
    {
        Idle = 0,
        Walk = 1,
        Run = 2,
        Stun = 3,
        Die = 4
    }
}
