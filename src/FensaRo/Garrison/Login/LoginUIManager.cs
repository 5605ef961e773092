/*
 * Declares a UI controller deriving from GameUIController that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using DG.Tweening;
using Facebook.Unity;

namespace FensaRo.Garrison.Login
{
    public class LoginUIManager : GameUIController
    {
    }
}
