// Stand-in for UnityEngine.Shader (engine): a shader known by name.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
