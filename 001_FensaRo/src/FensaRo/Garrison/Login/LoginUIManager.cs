using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Hero;
using FensaRo.Garrison.Utils.MySqlSerialization;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Facebook.Unity;
using FensaRo.Garrison.Audio;

namespace FensaRo.Garrison.Login
{
    /// <summary>
    /// Declares no members, so all behaviour comes from GameUIController.
    /// </summary>
    public class LoginUIManager : GameUIController
    {
    }
}
