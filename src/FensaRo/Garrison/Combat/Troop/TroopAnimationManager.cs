/*
 * Drives a troop's Animator and fades the troop out on death. Most animation changes go through
 * one integer Animator parameter, named states can also be played directly, and damage writes two
 * other parameters. The death fade coroutine switches every child skinned mesh's material to
 * transparent Standard-shader settings, then lowers the colour alpha each frame. Animation events
 * are attached to clips looked up by name, and a helper component is added to the Animator's
 * object the first time one is needed.
 */
using UnityEngine;
using System.Collections;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.VisualEffect;

namespace FensaRo.Garrison.Combat.Troop {
	public class TroopAnimationManager : MonoBehaviour {

		private const string ANIMATOR_PARAMETERS_NAME = "state";
		private const float FADE_OUT_THRESHOLD = 0.05f;
		private const float FADE_OUT_TIME = 2f;

        [Header("Component Reference")]
		public Animator animator;
		private SkinnedMeshRenderer[] bodyRenderers;

		[SerializeField]
		private EffectTrigger[] effectTriggers;

		public AnimState lastAnimState;

		/// <summary>
		/// The renderers must be collected before NullCheck, because the check throws when the
		/// animator is unassigned or no SkinnedMeshRenderer is found among the children.
		/// </summary>
		void Awake () {
			bodyRenderers = GetComponentsInChildren<SkinnedMeshRenderer> ();
            NullCheck();
		}

        void NullCheck()
        {
            if (animator == null || bodyRenderers.Length == 0)
            {
                throw new UnityException(name + ": missing reference");
            }
        }

		/// <summary>
		/// Only this overload records lastAnimState. Playing through the int overload leaves it
		/// unchanged, so ResumeLastAnim replays the last enum state that was set.
		/// </summary>
		public void Play(AnimState newAnimState) {
			Play ((int)newAnimState);
			lastAnimState = newAnimState;
		}

		public void Play(int newAnimState) {
			animator.SetInteger (ANIMATOR_PARAMETERS_NAME, newAnimState);
		}

		public void Play(string animName, float normalizedTime = Mathf.NegativeInfinity) {
			animator.Play (animName, -1, normalizedTime);
		}

		public AnimState CurrentState {
			get {
				return (AnimState)animator.GetInteger (ANIMATOR_PARAMETERS_NAME);
			}
		}

		/// <summary>
		/// fadeRatio grows by deltaTime / 2 each frame, and Color.Lerp clamps it at 1. The loop
		/// ends once alpha is at or below 0.05, which is a ratio of at least 0.95, or about 1.9
		/// seconds at a steady frame rate. renderer.material gives each renderer its own material
		/// instance, so only this troop fades.
		/// </summary>
		public IEnumerator DeathFadeOutSequence() {

			Color fadeOutColor = new Color(1f, 1f, 1f, 0f);
			Color fadeColor = Color.white;
			float fadeRatio = 0f;

			foreach(SkinnedMeshRenderer renderer in bodyRenderers) {
				SetMaterialFadeMode(renderer);
			}
			
			while(fadeColor.a > FADE_OUT_THRESHOLD) {
				fadeRatio += Time.deltaTime / FADE_OUT_TIME;
				fadeColor = Color.Lerp(Color.white, fadeOutColor, fadeRatio);

				foreach(SkinnedMeshRenderer renderer in bodyRenderers) {
					renderer.material.SetColor ("_Color", fadeColor);

				}
				// Waits one frame before the next alpha step.
				yield return 0;
			}
		}

		/// <summary>
		/// These values match the Standard shader's Fade rendering mode: mode 2, source-alpha
		/// blending, no depth writes, the alpha-blend keyword only, and the transparent render
		/// queue 3000.
		/// </summary>
		void SetMaterialFadeMode(SkinnedMeshRenderer renderer) {
			renderer.material.shader = Shader.Find ("Standard");
			renderer.material.SetFloat ("_Mode", 2);
			renderer.material.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			renderer.material.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			renderer.material.SetInt ("_ZWrite", 0);
			renderer.material.DisableKeyword ("_ALPHATEST_ON");
			renderer.material.EnableKeyword ("_ALPHABLEND_ON");
			renderer.material.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			renderer.material.renderQueue = 3000;
		}


		public void TakeDamage(float amount) {
			animator.SetFloat ("DamageAmount", amount);
			animator.SetBool ("DamagedThisRound", true);
		}

		/// <summary>
		/// A linear search over the controller's clips that returns the first exact name match, or
		/// null when nothing matches.
		/// </summary>
		public AnimationClip GetAnimation(string name) {
			for (int i = 0; i < animator.runtimeAnimatorController.animationClips.Length; i++) {
				if (animator.runtimeAnimatorController.animationClips [i].name == name) {
					return animator.runtimeAnimatorController.animationClips [i]; 
				}
			}
			return null;
		}

		/// <summary>
		/// Retries with the lowercased name before logging an error and giving up. The
		/// event-trigger component is created once and then reused for later events.
		/// </summary>
		public void AddAnimationEvent(string animationName, GameObject listener, string eventName, float time) {
			AnimationClip clip = GetAnimation (animationName);
			if (clip == null) {
				clip = GetAnimation (animationName.ToLower ());
				if (clip == null) {
					Debug.LogError ("cant find animation: " + animationName);
					return;
				}
			}
			AnimationEventTrigger eventTrigger = animator.GetComponent<AnimationEventTrigger> ();
			if (eventTrigger == null) {
				eventTrigger = animator.gameObject.AddComponent<AnimationEventTrigger> ();
			}
			eventTrigger.AddAnimationEvent (clip, listener, eventName, time);
		}

		public void UpdateAnimation(float time) {
			animator.Update (time);
		}

		public void Pause() {
			animator.enabled = false;
		}

		public void Resume() {
			animator.enabled = true;
		}

		public void ResumeLastAnim() {
			Play (lastAnimState);
		}

		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		public EffectTrigger GetEffectTrigger(int index) {
			if (index < 0 || index >= effectTriggers.Length) {
				return null;
			}
			return effectTriggers [index];
		}
	}
}
