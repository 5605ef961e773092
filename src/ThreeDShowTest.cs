/*
 * Lets number keys 1 to 6 pick the matching animation state on the world 3D view when released.
 */
using UnityEngine;
using FensaRo.Garrison.World;

public class ThreeDShowTest : MonoBehaviour
{
    void Update()
    {
        // The else-if chain handles at most one key per frame, favouring the lowest number.
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            WorldManager.Instance.World3DView.SelectAnimation(1);
        }
        else if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            WorldManager.Instance.World3DView.SelectAnimation(2);
        }
        else if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            WorldManager.Instance.World3DView.SelectAnimation(3);
        }
        else if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            WorldManager.Instance.World3DView.SelectAnimation(4);
        }
        else if (Input.GetKeyUp(KeyCode.Alpha5))
        {
            WorldManager.Instance.World3DView.SelectAnimation(5);
        }
        else if (Input.GetKeyUp(KeyCode.Alpha6))
        {
            WorldManager.Instance.World3DView.SelectAnimation(6);
        }
    }
}
