namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Which map config PvP and tutorial matches load (CampaignConfig asset name); a debug run can
    /// point it at another map.
    /// </summary>
    public static class DebugFlow
    {
        public static string currentMap = "pvp_config";
    }
}
