namespace FensaRo.Utils
{
    /// <summary>
    /// The shared return codes under the name some handlers use.
    /// </summary>
    public class ReturnCode : ReturnCodes
    {
    }
}
