/*
 * Marker component that UIDragHelper requires on a selected object before dragging it.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common
{
	public class UIDragObj : MonoBehaviour
	{
	}
}
