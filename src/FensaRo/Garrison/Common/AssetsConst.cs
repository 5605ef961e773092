/*
 * Shared resource paths: the texture folder prefix and the empty skill icon path.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    public class AssetsConst
    {
        
        public static string TEXTURE_PATH = "Textures/";
        public static string TEXTURE_EMPTY = "icon/skill/empty";
    }
}
