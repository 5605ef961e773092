namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Condition type ids in a mail's Condition text (InGameMail.GetConditions).
    /// </summary>
    public enum MailCondition
    {
        GOODS = 2
    }
}
