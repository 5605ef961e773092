// Stand-in for AKRESULT (Wwise): the result code of a sound engine call.
public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2
}
