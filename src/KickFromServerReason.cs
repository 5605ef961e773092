/// <summary>
/// Kick reasons; NotKicked is zero, so it is the enum's default.
/// </summary>
public enum KickFromServerReason
{
    NotKicked = 0,
    Unknown = 1,
    AnotherDeviceLogin = 2,
    ReconnectOrAnotherDeviceLogin = 3,
}
