namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// Created once per combat by CombatManager (field textureMgr). Nothing reads from it: each
    /// CreateTeamColour loads its own red texture or material.
    /// </summary>
    public class TeamColorTextureManager
    {
    }
}
