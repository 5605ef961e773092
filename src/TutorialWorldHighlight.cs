/*
 * Empty MonoBehaviour with no fields or methods, so adding it to a GameObject does nothing by
 * itself.
 */
using UnityEngine;
using FensaRo.Garrison.World;
using DG.Tweening;

public class TutorialWorldHighlight : MonoBehaviour {
}
