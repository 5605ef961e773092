/// <summary>
/// Holds a purchase receipt's payload, store name and transaction identifier as plain strings.
/// </summary>
public class UnityIAPReceipt
{
    public string Payload;
    public string Store;
    public string TransactionID;
}
