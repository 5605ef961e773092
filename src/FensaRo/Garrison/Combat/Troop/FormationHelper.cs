/*
 * Lets a troop be selected and dragged between cells of a FormationGrid, with a projector that
 * shows green where the troop can be dropped, red where it cannot, and yellow for troops not on
 * the local team. A drag runs OnDragBegin, then OnDrag for each move, then OnDragEnd; Coordinate
 * holds the committed center cell and newCoordinate the candidate. Only local-team troops move or
 * change grid occupancy. Coordinate and grid must be set before a drag, for example by
 * GetCoordinateByString and by the grid's ArrangeRemainingTroopsByTeam.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Troop
{
    public class FormationHelper : MonoBehaviour
    {
        [Header("Manual Setup Reference")]
        [SerializeField]
        private Projector formationIndicator;

        [SerializeField]
        private CapsuleCollider collider;
        [SerializeField]
        private Vector3 previousPosition;
        [System.NonSerialized] public int[] Coordinate;
        private int[] newCoordinate;
        public FormationGrid grid;

        [Header("Dynamic Reference")]
        [SerializeField]
        private List<FormationChecker> formationCheckerList = new List<FormationChecker>();

        [Header("Others")]
        [SerializeField]
        private bool isDroppable = true;

        void OnEnable()
        {
            if (formationIndicator == null)
            {
                Transform anchor = this.gameObject.GetComponent<UnitBase>().UIAnchor;
                string path = "FormationIndicator";
                // The indicator is loaded asynchronously, so formationIndicator stays null until
                // the callback runs; it is placed one unit above the troop and starts hidden.
                AssetsMgr.Instance.LoadAsset<GameObject>(path, (obj, result) =>
                {
                    formationIndicator = Instantiate<GameObject>(obj as GameObject, this.transform).GetComponent<Projector>();
                    formationIndicator.transform.localPosition = Vector3.up;
                    formationIndicator.orthographicSize = 1.5f;
                    FormationIndicatorSwitch(false);
                }, this);                                
            }
        }

        void OnDisable()
        {
            if (collider != null)
                Destroy(collider);

            if (formationIndicator != null)
                Destroy(formationIndicator);
        }

        void Start()
        {
        }

        void Update()
        {
            IndicatorColorCheck();
        }

        void IndicatorColorCheck()
        {
            if (formationIndicator == null || !formationIndicator.gameObject.activeInHierarchy)
                return;

            if (isDroppable)
            {
                // Colors are compared before assigning so the material is not written every frame.
                if (formationIndicator.material.color != Color.green)
                    formationIndicator.material.color = Color.green;
            }
            else
            {
                if (formationIndicator.material.color != Color.red)
                    formationIndicator.material.color = Color.red;                
            }

            TroopUnit unit = GetComponent<TroopUnit>();
            // Applied after the droppable color, so troops of other teams always show yellow.
            if (unit && unit.TeamID != CombatManager.Instance.LocalTeamId)
            {
                formationIndicator.material.color = Color.yellow;
            }
        }

        public void OnDragBegin()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

            // Hides the indicator of every troop in every team, so only this troop's indicator is
            // shown.
            foreach (TeamManager team in CombatManager.Instance.Teams)
                foreach (var fh in team.TroopFormations)
                    fh.Value.FormationIndicatorSwitch(false);

            TroopUnit unit = GetComponent<TroopUnit>();
            if (unit)
                CombatManager.Instance._UI._FormationMenu.ShowTroopSkills(unit);

            FormationIndicatorSwitch(true);

            if (unit.team != CombatManager.Instance.LocalTeam)
                return;

            // The troop's own square is freed first so it does not block CanPutDown at its current
            // cell; with no neighbouring square overlapping, the troop stays droppable in place.
            grid.Remove(Coordinate[0], Coordinate[1], 1);
            isDroppable = grid.CanPutDown(Coordinate[0], Coordinate[1], 1);

            Vector3 newPos = grid.GridPosToWorldPos(Coordinate[0], Coordinate[1]);
            transform.position = new Vector3(newPos.x, transform.position.y, newPos.z);
            // Both now refer to the same array; OnDragUpdate replaces newCoordinate with a fresh
            // array from GetGridPos, so Coordinate is never changed through it.
            newCoordinate = Coordinate;
        }

        public void OnDrag(Vector3 newPos)
        {                                   
            TroopUnit unit = GetComponent<TroopUnit>();
            if (unit.team != CombatManager.Instance.LocalTeam)
                return;

            OnDragUpdate(newPos);
        }

        private void OnDragUpdate(Vector3 touchPos)
        {
            TroopUnit unit = GetComponent<TroopUnit>();
            if (unit.team != CombatManager.Instance.LocalTeam)
                return;

            // The troop snaps to the center of the cell under the touch and keeps its height, and
            // droppability is rechecked for that cell.
            newCoordinate = grid.GetGridPos(touchPos);
            Vector3 newPos = grid.GridPosToWorldPos(newCoordinate[0], newCoordinate[1]);            
            transform.position = new Vector3(newPos.x, transform.position.y, newPos.z);
            isDroppable = grid.CanPutDown(newCoordinate[0], newCoordinate[1], 1);            
        }

        public void OnDragEnd()
        {
            TroopUnit unit = GetComponent<TroopUnit>();
            // newCoordinate stays null until OnDragBegin first runs for this troop.
            if (unit.team != CombatManager.Instance.LocalTeam || newCoordinate == null)
                return;

            if (!isDroppable)
            {                
                // On an invalid drop the troop snaps back and re-occupies the square freed in
                // OnDragBegin.
                Vector3 curPos = grid.GridPosToWorldPos(Coordinate[0], Coordinate[1]);
                transform.position = new Vector3(curPos.x, transform.position.y, curPos.z);
                grid.Occupy(Coordinate[0], Coordinate[1], 1);
                isDroppable = true;
            }
            else
            {                
                // Remove runs before Occupy so cells shared by the old and new squares end up
                // taken; e.g. moving from (5,5) to (6,5) clears columns 4 to 6, then sets 5 to 7.
                grid.Remove(Coordinate[0], Coordinate[1], 1);
                grid.Occupy(newCoordinate[0], newCoordinate[1], 1);
                Coordinate = newCoordinate;
                Vector3 curPos = grid.GridPosToWorldPos(Coordinate[0], Coordinate[1]);
                transform.position = new Vector3(curPos.x, transform.position.y, curPos.z);
            }
        }

        public void SelectThisTroop()
        {
            // Shows the same selection as OnDragBegin, without hiding other indicators or touching
            // the grid.
            TroopUnit unit = GetComponent<TroopUnit>();
            if (unit)
                CombatManager.Instance._UI._FormationMenu.ShowTroopSkills(unit);

            FormationIndicatorSwitch(true);
        }

        private void FormationIndicatorSwitch(bool enable)
        {
            formationIndicator.gameObject.SetActive(enable);
        }
        
        public int[] GetCoordinateByString(string formationString, bool isLocalTeam)
        {
            int[] coodinate = new int[2];
            // Expects "x-y", e.g. "3-7" gives {3, 7}. A minus sign also splits, so "-1-2" yields
            // three parts and is rejected; on any failure an error is logged, null is returned and
            // Coordinate is left unchanged.
            string[] coodinateString = formationString.Split('-');
            if (coodinateString.Length != 2)
            {
                Debug.LogError("Wrong formation string!");
                return null;
            }

            int temp;
            if (int.TryParse(coodinateString[0], out temp))
                coodinate[0] = temp;
            else
            {
                Debug.LogError("Wrong formation string format!");
                return null;
            }

            if (int.TryParse(coodinateString[1], out temp))
                coodinate[1] = temp;
            else
            {
                Debug.LogError("Wrong formation string format!");
                return null;
            }

            Coordinate = coodinate;

            return coodinate;
        }
    }
}
