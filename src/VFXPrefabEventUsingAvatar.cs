using UnityEngine;


/// <summary>
/// Spawns PrefabToInstance at the chosen humanoid bone of this object's Animator. If the bone
/// cannot be resolved, it spawns at this object's own position instead.
/// </summary>
public class VFXPrefabEventUsingAvatar : MonoBehaviour
{
    #region VARIABLES
    //Put here the prefab you want to instantiate at avatar position
    public GameObject PrefabToInstance;
    public HumanBodyBones bonePicked;

    //The position where the prefab will be instantiated
    private Transform PrefabSpawnPoint;
    #endregion

    #region METHODS
    public void InstantiateVFXPrefabOnAvatar()
    {
        Debug.Log("The prefab is :" + PrefabToInstance);

        //Just to avoid bugs
        if (PrefabToInstance != null)
        {
            //Get the Animator of the gameObject
            Animator anim = gameObject.GetComponent(typeof(Animator)) as Animator;

            //Take the point where the spell will be spawn
            PrefabSpawnPoint = anim.GetBoneTransform(bonePicked);
            Debug.Log("The spawn point is :" + PrefabSpawnPoint);

            if (PrefabSpawnPoint != null)
            {
                Instantiate(PrefabToInstance, PrefabSpawnPoint.position, PrefabSpawnPoint.rotation);
            }
            
            else //This is the case where you have bugs or the bone doesn't exist
            {
                // GetBoneTransform returns null when the bone is not mapped on the rig. The
                // fallback uses the prefab's own rotation, not a bone rotation.
                Instantiate(PrefabToInstance, gameObject.transform.position, PrefabToInstance.transform.rotation);
            }
        }
    }
    #endregion
}
