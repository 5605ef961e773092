// Stand-in for UnityEngine.SystemLanguage (engine): the device language.
namespace UnityEngine
{
    /// <summary>
    /// Lists fewer languages than Unity's, each with Unity's number.
    /// </summary>
    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Indonesian = 20,
        Italian = 21, Japanese = 22, Korean = 23, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34,
        Thai = 36, Turkish = 37, Vietnamese = 39, Unknown = 42
    }
}
