/*
 * Pairs an integer master id with an integer key, both starting at zero.
 */
using FensaRo.Garrison.Data;
using FensaRo.LanvoFen;

namespace FensaRo.Connectors
{
    internal class WebAuthResult
    {
        public int MasterID = 0;
        public int Key = 0;
    }
}
