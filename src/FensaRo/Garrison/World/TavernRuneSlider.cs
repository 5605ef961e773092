/*
 * Animates a drawer by shrinking or restoring the left padding of a horizontal layout while
 * cross-fading two sets of canvas groups. ScrollPercentage runs from 1 (closed, full initial
 * padding) to 0 (open, no padding), and Update moves it by deltaTime / ScrollTime each frame while
 * scrolling. OnScrollButtonClicked starts a move in the requested direction; when the move ends,
 * one set of groups is switched on and the other off.
 */
using FensaRo.Garrison.Common;

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernRuneSlider : MonoBehaviour
	{
		public HorizontalLayoutGroup BottomScrollLayout;
		public Image ScrollHandle;
		public float ScrollTime = 0.3f;
		public Button SliderScrollButton;
		private bool _IsScrolling;
		private bool _ScrollingOut;

		public CanvasGroup[] EnabledGroupsWhenSliderOpens;
		public CanvasGroup[] DisabledGroupsWhenSliderOpens;

		//also needed to treat paddingl like opening/closing drawer animation
		private int _InitLeftPadding;
		private float ScrollPercentage = 1f;

		private const float SCROLLSTOPTHRESHOLD = 0.05f;

		private IEnumerator Start()
		{
			// Waits one frame before reading the layout's starting left padding. Groups meant for
			// the open state start fully transparent.
			yield return null;
			_InitLeftPadding = BottomScrollLayout.padding.left;

			foreach (CanvasGroup cGroup in EnabledGroupsWhenSliderOpens)
			{
				cGroup.alpha = 0f;
			}
		}

		void Update()
		{
			if (_IsScrolling)
			{
				// Lerp clamps the result to 0..1. With ScrollTime 0.3 and deltaTime 0.03, each
				// frame moves 0.1, so scrolling out goes 0.9, 0.8 and so on, and stops once it
				// falls below 0.05.
				ScrollPercentage = Mathf.Lerp(0f, 1f, ScrollPercentage + (_ScrollingOut ? -1f : 1f) * (Time.deltaTime / ScrollTime));
				RectOffset newRect = new RectOffset(GetLeftPaddingFromRatio(ScrollPercentage), BottomScrollLayout.padding.right, BottomScrollLayout.padding.top, BottomScrollLayout.padding.bottom);
				BottomScrollLayout.padding = newRect;
				if (_ScrollingOut)
				{
					// Inside the threshold the value snaps to its end, so the padding lands
					// exactly on 0 or on the initial value before the groups are switched.
					if (Mathf.Abs(ScrollPercentage) < SCROLLSTOPTHRESHOLD)
					{
						ScrollPercentage = 0f;
						RectOffset endRect = new RectOffset(GetLeftPaddingFromRatio(ScrollPercentage), BottomScrollLayout.padding.right, BottomScrollLayout.padding.top, BottomScrollLayout.padding.bottom);
						BottomScrollLayout.padding = endRect;
						_IsScrolling = false;
						ToggleDisabledGameObjects(false);
					}
				}
				else
				{
					if (Mathf.Abs(ScrollPercentage - 1f) < SCROLLSTOPTHRESHOLD)
					{
						ScrollPercentage = 1f;
						RectOffset endRect = new RectOffset(GetLeftPaddingFromRatio(ScrollPercentage), BottomScrollLayout.padding.right, BottomScrollLayout.padding.top, BottomScrollLayout.padding.bottom);
						BottomScrollLayout.padding = endRect;
						_IsScrolling = false;
						ToggleDisabledGameObjects(true);
					}
				}

				SetDisabledGameObjectsAlpha(ScrollPercentage);
			}
		}

		public int GetLeftPaddingFromRatio(float ratio)
		{
			// The cast truncates, so an initial padding of 200 at ratio 0.37 gives 74.
			return (int)(_InitLeftPadding * ratio);
		}

		public void OnScrollButtonClicked(bool isScrollingOut)
		{
			// A request for the current direction is ignored; a reversal in mid-scroll continues
			// from the current percentage.
			if (isScrollingOut == _ScrollingOut)
			{
				return;
			}
			this.SliderScrollButton.gameObject.SetActive(isScrollingOut);
			_IsScrolling = true;
			_ScrollingOut = !_ScrollingOut;
		}

		private void SetDisabledGameObjectsAlpha(float newAlpha)
		{
			// Closed-state groups follow the percentage and open-state groups its complement, so
			// the two sets cross-fade.
			foreach (CanvasGroup cGroup in DisabledGroupsWhenSliderOpens)
			{
				cGroup.alpha = newAlpha;
			}
			foreach (CanvasGroup cGroup in EnabledGroupsWhenSliderOpens)
			{
				cGroup.alpha = 1f - newAlpha;
			}
		}

		private void ToggleDisabledGameObjects(bool enabled)
		{
			foreach (CanvasGroup cGroup in DisabledGroupsWhenSliderOpens)
			{
				cGroup.gameObject.SetActive(enabled);
			}
			foreach (CanvasGroup cGroup in EnabledGroupsWhenSliderOpens)
			{
				cGroup.gameObject.SetActive(!enabled);
			}
		}
	}
}
