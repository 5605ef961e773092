/// <summary>
/// A local notification to schedule: title, text, seconds from now and icon.
/// </summary>
public class MobileNoitfication
{
    public string title;
    public string desc;
    public int fireTime;
    public string icon = "";
}
