/*
 * Serializable type with no fields, held by FragmentItem as its fragment data.
 */
using System;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class FragmentInfo
        {
        }
}
