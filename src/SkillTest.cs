/*
 * A test harness: two troop units are set up, keys 1 and 2 cast role1's skills, and F reactivates
 * and freezes role1.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;

public class SkillTest : MonoBehaviour
{
    public TroopUnit role1;
    public TroopUnit role2;
    public SkillInfo config;


    void Start()
    {
        // Both slots get the same config; slot 0 is applied with role1 and slot 1 with role2.
        role1.skills[0].Apply(config,role1);
        role1.skills[1].Apply(config,role2);
        role1.UnitStats.ApplyGameRoomData(100);
        role2.UnitStats.ApplyGameRoomData(100);

        // A zero move speed after the stat load is raised to 1 before the AI is stopped.
        if (role1.UnitStats.MoveSpeed == 0)
        {
            role1.UnitStats.MoveSpeed = 1;
        }
        if (role2.UnitStats.MoveSpeed == 0)
        {
            role2.UnitStats.MoveSpeed = 1;
        }
        role1.TroopAI.Stop();
        role2.TroopAI.Stop();
        // Only TeamID 1 passes true.
        role1.InitTeamColor(role1.TeamID==1);
        role2.InitTeamColor(role2.TeamID == 1);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            role1.skills[0].Cast( role1, role2, this.transform.position, true, false);
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            role1.skills[1].Cast(role1,role2,this.transform.position, true, false);
        }
        if (Input.GetKeyUp(KeyCode.X))
        {
        }
        // Reactivates role1, blends to Idle over 0.5, advances the animation one frame, then
        // freezes the unit.
        if (Input.GetKeyUp(KeyCode.F))
        {
            role1.gameObject.SetActive(true);
            role1.gameObject.GetComponent<TroopAnimationManager>().Play("Idle",0.5f);
            role1.gameObject.GetComponent<TroopAnimationManager>().UpdateAnimation(Time.deltaTime);
            role1.Freeze();
        }
    }
}
