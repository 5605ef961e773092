/*
 * Shows a kill banner with the attacker's and defender's troop thumbnails in blue or red frames,
 * then fades it out and removes it. Start launches a coroutine that waits KILL_STAY_TIME (5 s),
 * fades the Image and RawImage components found by GetComponentsInChildren to zero alpha over 0.7
 * s with DOTween, waits out that fade and destroys the GameObject. InitKillNotice and
 * InitSuicideNotice fill in the frames and textures, and both call LoadAssets first so the frame
 * sprites are set before they are used.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.UI
{
	public class CombatKillNotice : MonoBehaviour 
	{
		[HeaderAttribute("UI Elements")]
		public Image AttackerImageFrame;
		public RawImage AttackerRawImage;
		public Image VersusImage;
		public Image DefenderImageFrame;
		public RawImage DefenderRawImage;

		Sprite BlueFrameSprite;
		Sprite RedFrameSprite;

		public TroopImageObject TroopImageAssets;

		private float _CurrentFadeTimer;
		private const float KILL_STAY_TIME = 5.0f;
		private const float FADE_OUT_TIME = 0.7f;

		void Start()
		{
			StartCoroutine(fadeOutAndDestroy());
		}

    IEnumerator fadeOutAndDestroy()
    {
      yield return new WaitForSeconds(KILL_STAY_TIME);
      // GetComponentsInChildren also returns components on this object itself but skips inactive
      // ones, so elements hidden by InitSuicideNotice are not faded; they go away with the Destroy
      // call.
      Image[] img = GetComponentsInChildren<Image>();
      foreach (Image i in img)
      {
        i.DOFade(0, FADE_OUT_TIME);
      }
      RawImage[] raw = GetComponentsInChildren<RawImage>();
      foreach (RawImage r in raw)
      {
        r.DOFade(0, FADE_OUT_TIME);
      }
      // Waiting exactly the fade length lets the tweens finish before the object, and the images
      // they drive, are destroyed.
      yield return new WaitForSeconds(FADE_OUT_TIME);
      Destroy(gameObject);
    }

    void LoadAssets()
    {
      // KillFrameSprites must hold at least two entries: index 0 is used as the blue frame and
      // index 1 as the red frame.
      BlueFrameSprite = TroopImageAssets.KillFrameSprites[0];
      RedFrameSprite = TroopImageAssets.KillFrameSprites[1];
    }

		public void InitKillNotice(bool isLocalTroopDead, int attackingItemID, int defendingItemID)
		{
			LoadAssets();

			//need to wait for async request
			AttackerImageFrame.gameObject.SetActive(true);
			DefenderImageFrame.gameObject.SetActive(true);
			VersusImage.gameObject.SetActive(true);

			// The two frames always get opposite colours. With isLocalTroopDead true, the attacker
			// frame is red and the defender frame is blue; with false, the colours swap.
			AttackerImageFrame.sprite = isLocalTroopDead ? RedFrameSprite : BlueFrameSprite;
		  DefenderImageFrame.sprite = isLocalTroopDead ? BlueFrameSprite : RedFrameSprite;

			_CurrentFadeTimer = KILL_STAY_TIME + FADE_OUT_TIME;

			// The chained assignment sets all three images to opaque white in one statement.
			VersusImage.color = AttackerImageFrame.color = DefenderImageFrame.color = Color.white;

			// The attacker's flag is isLocalTroopDead and the defender's is its negation, which
			// matches the frame colouring above.
			AttackerRawImage.texture = GetTroopTextureFromTroopItemId(attackingItemID, isLocalTroopDead);
			DefenderRawImage.texture = GetTroopTextureFromTroopItemId(defendingItemID, !isLocalTroopDead);
		}

		public void InitSuicideNotice(bool isLocalTroopDead, int deadItemID)
		{
			LoadAssets();

			//need to wait for async request
			AttackerImageFrame.gameObject.SetActive(false);
			DefenderImageFrame.gameObject.SetActive(true);
			VersusImage.gameObject.SetActive(true);

			_CurrentFadeTimer = KILL_STAY_TIME + FADE_OUT_TIME;             //this adds a fade off after a period of time

			VersusImage.color = DefenderImageFrame.color = Color.white;

			AttackerRawImage.gameObject.SetActive(false);
		  DefenderImageFrame.sprite = isLocalTroopDead ? BlueFrameSprite : RedFrameSprite;
			DefenderRawImage.texture = GetTroopTextureFromTroopItemId(deadItemID, !isLocalTroopDead);
		}

		/// <summary>
		/// Looks up the art asset for the item id and returns its square thumbnail; the isEnemy
		/// flag does not change which texture is returned.
		/// </summary>
		Texture GetTroopTextureFromTroopItemId(int troopItemID, bool isEnemy)
		{
			TroopArtAsset asset = TroopImageAssets.GetTroopArtAssetFromItemId(troopItemID);

			if( isEnemy && asset.squareThumbnail != null) 
			{
				return asset.squareThumbnail;
			}

			return asset.squareThumbnail;
		}
	}
}
