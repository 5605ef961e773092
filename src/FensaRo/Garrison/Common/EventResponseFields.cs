using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// GuildAction response keys the guild handler tests for.
    /// </summary>
    public static class EventResponseFields
    {
        public const byte LeftGuild = NMOperation.GuildAction.IDs.OneLeftGuild;
        public const byte MeLeftGuild = NMOperation.GuildAction.IDs.MeLeaveGuild;
    }
}
