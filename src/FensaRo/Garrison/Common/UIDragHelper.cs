/*
 * Moves a UI element that carries UIDragObj along with the pointer, and the caller drives it in
 * order: OnDragBegin, then OnDrag on each pointer move, then OnDragEnd. The first OnDrag takes the
 * EventSystem's selected object and asks InitDragAct whether it may be dragged. It then drags
 * either that object itself (DragOriginalObj) or a copy returned by GetNewDragObj. Each OnDrag
 * lifts the element to its root, raycasts for a UIDragDest under the pointer and records it, and
 * either follows the pointer or snaps onto a slot. OnDragEnd restores or destroys the element and
 * reports through FailedDragAct or SuccessfulDragAct, which must be assigned beforehand.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Collections;
using FensaRo.Garrison.World;

namespace FensaRo.Garrison.Common
{
	public class UIDragHelper : MonoBehaviour
	{
		/// <summary>
		/// Returning false leaves currentDrag null, so the same object is asked about again on the
		/// next OnDrag call.
		/// </summary>
		public delegate bool InitDragAction (UIDragObj dragObj);

		public InitDragAction InitDragAct{ set; get; }

		/// <summary>
		/// cancelDrag puts a dragged original back at its recorded parent, sibling index and
		/// position; for a copy it does nothing, since the copy is destroyed right after the call.
		/// </summary>
		public delegate void SDragAction (int initSlot ,UIDragObj dragObj, UIDragDest dragDest, UnityAction cancelDrag ,Transform prevParent);

		public SDragAction SuccessfulDragAct{ set; get; }

		public delegate  void FDragAction ();

		public FDragAction FailedDragAct{ set; get; }

		public delegate UIDragObj GetNewDragObjAction (UIDragObj dragObj);

		public GetNewDragObjAction GetNewDragObj{ set; get; }

		public delegate void MySetBackParentFunc (UIDragObj dragObj, Transform parent);

		public MySetBackParentFunc SetBackParent{ set; get; }

		public GameObject PlaceHolder{ set; get; }
		/// <summary>
		/// Every step reads this, so it should not change while a drag is in progress.
		/// </summary>
		public bool DragOriginalObj{ set; get; }

		UIDragObj currentDrag;
		UIDragDest currentDragDest;
		Vector3 initPos = Vector3.zero;
		Transform currentDragParent;
		/// <summary>
		/// The placeholder is inserted at this index under currentDragParent, so OnDragEnd looks
		/// for it here.
		/// </summary>
		public int currentDragSiblingIndex;
		RectTransform currentDragRect;
		Canvas currentCanvas;
		
		/// <summary>
		/// Caches the canvas whose scaleFactor turns screen coordinates into anchoredPosition
		/// units.
		/// </summary>
		public void OnDragBegin ()
		{
			currentDrag = null;
			currentDragDest = null;
			initPos = Vector3.zero;
			currentDragParent = null;
			currentDragSiblingIndex = 0;
			currentCanvas = WorldManager.Instance._UI.GetComponent<Canvas> ();
		}

		public void OnDragEnd ()
		{
			// No drag started, either because nothing was selected or because InitDragAct refused.
			if (!currentDrag)
				return;

			// The original was dropped away from any destination: the placeholder at the original
			// index is removed unless that child is a SingleTavernRune, and then the original goes
			// back.
			if (DragOriginalObj && !currentDragDest) {
				if (currentDragParent.childCount > currentDragSiblingIndex) {
					var temp = (currentDragParent.GetChild (currentDragSiblingIndex));
					if (temp && !temp.GetComponent<SingleTavernRune> ()) {
						// Destroy only takes effect at the end of the frame, so the child is moved
						// to the root first; otherwise it would still count for the
						// SetSiblingIndex call below.
						temp.SetParent (temp.transform.root);
						Destroy (temp.gameObject);
					}
				}

				if (!currentDrag.gameObject.activeSelf && this)
					currentDrag.gameObject.SetActive (true);
				
				currentDrag.transform.position = initPos;
				SetBackParent (currentDrag, currentDragParent);
				currentDrag.transform.SetSiblingIndex (currentDragSiblingIndex);

				currentDrag = null;
				FailedDragAct ();
			} else if (!DragOriginalObj && !currentDragDest) {
				Destroy (currentDrag.gameObject);
				currentDrag = null;
				FailedDragAct ();
			} else {
				// Stays hidden while the success handler decides; the cancel callback shows it
				// again.
				currentDrag.gameObject.SetActive (false);
				if (DragOriginalObj) {
					
					SuccessfulDragAct (currentDragSiblingIndex, currentDrag, currentDragDest, () => {
						if (currentDragParent.childCount > currentDragSiblingIndex) {
							var temp = (currentDragParent.GetChild (currentDragSiblingIndex));
							if (temp && !temp.GetComponent<SingleTavernRune> ()) {
								temp.SetParent (temp.transform.root);
								Destroy (temp.gameObject);
							}
						}
						currentDrag.transform.position = initPos;
						SetBackParent (currentDrag, currentDragParent);
						currentDrag.transform.SetSiblingIndex (currentDragSiblingIndex);
						if (!currentDrag.gameObject.activeSelf)
							currentDrag.gameObject.SetActive (true);
					}, currentDragParent);
				}else {
					SuccessfulDragAct (currentDragSiblingIndex, currentDrag, currentDragDest, () => {
					}, currentDragParent);
					
					Destroy (currentDrag.gameObject);
					currentDrag = null;
				}
			}
		}

		public void OnDrag (Vector3 screenPos)
		{
			// The dragged element is chosen lazily, on the first OnDrag of a gesture.
			if (!currentDrag) {
				if (EventSystem.current.currentSelectedGameObject == null)
					return;
				var dragObj = EventSystem.current.currentSelectedGameObject.GetComponent<UIDragObj> ();
				if (dragObj == null)
					return;
				if (!InitDragAct (dragObj))
					return;
				
				if (DragOriginalObj && dragObj) {
					currentDrag = dragObj;
					initPos = dragObj.transform.position;
					currentDragParent = dragObj.transform.parent;
					currentDragSiblingIndex = dragObj.transform.GetSiblingIndex ();
				}else if (!DragOriginalObj && dragObj) {
					currentDrag = GetNewDragObj (dragObj);
				}
			
				currentDragRect = currentDrag.GetComponent<RectTransform> ();
			}

			// Only the first move finds the element still under its old parent. Lifting it to the
			// root draws it above the other UI, and it is placed at the screen point divided by
			// scaleFactor, so pointer (800, 600) with scaleFactor 2 gives (400, 300).
			if (DragOriginalObj && currentDrag.transform.parent != currentDrag.transform.root) {
				currentDrag.transform.SetParent (currentDrag.transform.root, true);
				currentDragRect.anchoredPosition = new Vector3 (screenPos.x, screenPos.y, transform.position.z) / currentCanvas.scaleFactor;
				if(PlaceHolder != null) {
					var gobj = GameObject.Instantiate (PlaceHolder);
					gobj.transform.SetParent (currentDragParent, false);
					gobj.transform.SetSiblingIndex (currentDragSiblingIndex);
				}
			} else if (!DragOriginalObj && currentDrag.transform.parent != currentDrag.transform.root) {
				// The copy is hidden so it cannot flash at its old place; AvoidBlink shows it
				// again.
				currentDrag.gameObject.SetActive (false);
				currentDrag.transform.SetParent (currentDrag.transform.root, true);
				currentDragRect.anchoredPosition = new Vector3 (screenPos.x, screenPos.y, transform.position.z) / currentCanvas.scaleFactor;
			}
			
			var pointerEventData = new PointerEventData (EventSystem.current) {
				pointerId = -1,
			};
			
			pointerEventData.position = screenPos;
			List<RaycastResult> results = new List<RaycastResult> ();
			// The first hit with a UIDragDest wins and ends the method.
			EventSystem.current.RaycastAll (pointerEventData, results);
			foreach (var result in results) {
				var dragDest = result.gameObject.GetComponent<UIDragDest> ();
				if (dragDest) {
					if (!currentDrag.gameObject.activeSelf && this)
						StartCoroutine (AvoidBlink ());
					
					// A slot pulls the element onto its own position, scaled the same way; other
					// destinations let it follow the pointer.
					if (dragDest.IsSlot) {
						currentDragDest = dragDest;
						currentDragRect.anchoredPosition = dragDest.transform.position / currentCanvas.scaleFactor;
					} else {
						currentDragDest = dragDest;
						currentDragRect.anchoredPosition = new Vector3 (screenPos.x, screenPos.y, transform.position.z) / currentCanvas.scaleFactor;
					}
					return;
				}
			}
			
			// With no destination under the pointer, releasing now counts as a failed drag.
			currentDragDest = null;
			currentDragRect.anchoredPosition = new Vector3 (screenPos.x, screenPos.y, transform.position.z) / currentCanvas.scaleFactor;
			if (!currentDrag.gameObject.activeSelf && this)
				StartCoroutine (AvoidBlink ());
		}

		/// <summary>
		/// Waiting for the end of the frame lets the new position apply before the element is
		/// shown.
		/// </summary>
		public IEnumerator AvoidBlink ()
		{
			yield return new WaitForEndOfFrame ();
			currentDrag.gameObject.SetActive (true);
		}
	}
}
