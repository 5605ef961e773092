/*
 * Fills one tavern skill button from a SkillInfo. The owning TavernSkillsViewUI loads the icon
 * asynchronously into the RawImage, and the name and level are set from localized text.
 */
using UnityEngine;
using UnityEngine.UI;

using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
	public class TavernSkillButton : MonoBehaviour 
	{
		public RawImage SkillButtonRawImage;
		public Text SkillButtonName;
		public Text SkillButtonLevelText;
		public Image lockIcon;

		public TavernSkillButton()
		{
		}

		public void InitSkillButton(SkillInfo skillInfo, bool isUnlocked, TavernSkillsViewUI skillsViewUI)
		{
			skillsViewUI.GetSkillTextureForSkillInfo(skillInfo, this.SkillButtonRawImage);
			SkillButtonName.text = LOC.TXT(skillInfo.element.skill_name);
			SkillButtonLevelText.text = LOC.TXT("__LV") + skillInfo.element.skill_level.ToString();
			// The lock icon is shown only while the skill is not unlocked.
			this.lockIcon.gameObject.SetActive(!isUnlocked);
		}
		public void OnButtonPressed()
		{
			// Pressing the button only plays the positive menu sound.
			UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
		}
	}
}
