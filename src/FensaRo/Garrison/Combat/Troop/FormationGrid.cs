/*
 * Keeps a gridWidth by gridHeight occupancy map centered on checkerAnchor's position in the XZ
 * plane, with cells checkerWidth by checkerHeight in world units. Start builds the map and Update
 * rebuilds it whenever one of the four size fields changes, which clears all occupancy. A troop
 * takes a square of radius 1, three by three cells around its center cell: CanPutDown tests such a
 * square, Occupy and Remove set or clear it, and ArrangeRemainingTroopsByTeam gives a whole team
 * non-overlapping squares. GetGridPos and GridPosToWorldPos convert between world positions and
 * cell indices.
 */
using UnityEngine;

namespace FensaRo.Garrison.Combat.Troop
{
    public class FormationGrid : MonoBehaviour
    {
        [Header("Manual Setup")]
        [SerializeField]
        private Transform checkerAnchor;

        public Transform gridAnchor;

        [SerializeField]
        private int gridWidth = 20;
        [SerializeField]
        private int gridHeight = 20;

        [SerializeField]
        private float checkerWidth = 1f;
        [SerializeField]
        private float checkerHeight = 1f;

        public bool GridCreated { get; set; }

        private GameObject checkerPrefab;
        private FormationChecker[,] checkerArray;

        /// <summary>
        /// Snapshot of the size fields, compared each frame to detect changes.
        /// </summary>
        private int prev_gridWidth;
        private int prev_gridHeight;
        private float prev_checkerWidth;
        private float prev_checkerHeight;

        private int checkerId_counter;

        private bool[,] gridSlotTaken;

        private Vector3 center;

        void Start()
        {
            prev_gridWidth = gridWidth;
            prev_gridHeight = gridHeight;
            prev_checkerWidth = checkerWidth;
            prev_checkerHeight = checkerHeight;

            CreateGrid();
        }

        void Update()
        {
            if (IsGridChanged())
            {
                CreateGrid();
            }
        }

        private bool IsGridChanged()
        {
            bool result = false;

            if ((prev_gridWidth != gridWidth)
                || (prev_gridHeight != gridHeight)
                || prev_checkerHeight != checkerHeight
                || prev_checkerWidth != checkerWidth)
            {
                // The snapshot is refreshed here, so one change reports true only once and
                // triggers a single rebuild.
                prev_gridWidth = gridWidth;
                prev_gridHeight = gridHeight;
                prev_checkerWidth = checkerWidth;
                prev_checkerHeight = checkerHeight;

                result = true;
            }

            return result;
        }

        private void CreateGrid()
        {
            GridCreated = false;

            gridSlotTaken = new bool[gridWidth, gridHeight];
            for (int w = 0; w < gridWidth; w++)
            {
                for (int h = 0; h < gridHeight; h++)
                {
                    gridSlotTaken[w, h] = false;
                }
            }

            // The center is read only when the grid is built; moving the anchor later does not
            // move the grid until a rebuild.
            center = checkerAnchor.transform.position;

            GridCreated = true;
        }

        private void SetGridSize(int width, int height)
        {
            // Only the fields change; Update sees the difference next frame and rebuilds the grid,
            // clearing occupancy.
            gridWidth = width;
            gridHeight = height;
        }

        private void SetCheckerSize(float checkerWidth, float checkerHeight)
        {
            this.checkerWidth = checkerWidth;
            this.checkerHeight = checkerHeight;
        }

        public void ArrangeRemainingTroopsByTeam(TeamManager team)
        {
            // The local team works on the live map so its placements stay marked; other teams use
            // a scratch map and leave shared occupancy untouched.
            bool[,] checkerMap = (CombatManager.Instance.LocalTeam == team) ? gridSlotTaken : new bool[gridWidth, gridHeight];

            foreach (var fh in team.TroopFormations)
            {
                fh.Value.grid = this;
                if (fh.Value.Coordinate != null)
                {
                    int x = fh.Value.Coordinate[0];
                    int y = fh.Value.Coordinate[1];
                    // CanPutDown reads the live map; a troop whose saved square does not fit loses
                    // its Coordinate and is placed in the second pass.
                    if (!CanPutDown(x, y, 1))
                    {
                        fh.Value.Coordinate = null;
                        continue;
                    }

                    for (int w = -1; w < 2; w++)
                    {
                        for (int h = -1; h < 2; h++)
                        {
                            int id_x = fh.Value.Coordinate[0] + w;
                            int id_y = fh.Value.Coordinate[1] + h;
                            if (id_x < 0 || id_x >= gridWidth || id_y < 0 || id_y >= gridHeight)
                                continue;
                            checkerMap[id_x, id_y] = true;
                        }
                    }
                }
            }

            // Cells are scanned column by column from (1,1), skipping the border so the whole
            // square fits; a cell is taken when it and its four diagonal neighbours are free. E.g.
            // on an empty 20 by 20 map the first troop gets (1,1), marking columns and rows 0 to
            // 2; the next skips (1,2) and (1,3) and gets (1,4). A troop that finds no cell keeps a
            // null Coordinate.
            foreach (var fh in team.TroopFormations)
            {
                if (fh.Value.Coordinate == null)
                {
                    for (int w = 1; w < gridWidth - 1; w++)
                    {
                        for (int h = 1; h < gridHeight - 1; h++)
                        {
                            if (checkerMap[w, h] || checkerMap[w - 1, h + 1] || checkerMap[w + 1, h + 1] 
                                    || checkerMap[w + 1, h - 1] || checkerMap[w - 1, h - 1])
                                continue;
                            else
                            {
                                fh.Value.Coordinate = new int[2] { w, h };
                                for (int enx = -1; enx < 2; enx++)
                                {
                                    for (int eny = -1; eny < 2; eny++)
                                    {
                                        int id_x = fh.Value.Coordinate[0] + enx;
                                        int id_y = fh.Value.Coordinate[1] + eny;
                                        if (id_x < 0 || id_x >= gridWidth || id_y < 0 || id_y >= gridHeight)
                                            continue;
                                        checkerMap[id_x, id_y] = true;
                                    }
                                }
                                break;
                            }
                        }

                        if (fh.Value.Coordinate != null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        #region check & occupy
        public bool IsValidGrid(int x, int y)
        {
            if (x < 0 || y < 0 || x >= gridWidth || y >= gridHeight)
                return false;

            if (gridSlotTaken[x, y])
                return false;

            return true;
        }

        public bool CanPutDown(int x, int y, int radius)
        {
            if (radius == 0)
                return false;

            // Every cell of the square must be in bounds and free, except that when the center is
            // on the border, cells falling outside the grid are tolerated; e.g. center (0,5)
            // passes with column -1 off the grid but fails if any in-bounds cell is taken.
            for (int col = -radius; col <= radius; col++)
            {
                for (int row = -radius; row <= radius; row++)
                {
                    if (!IsValidGrid(x + col, y + row))
                    {
                        if(!IsEdge(x, y) || (x + col < gridWidth && x + col >= 0 && y + row >= 0 && y + row < gridHeight))
                            return false;
                    }
                }
            }
            return true;
        }

        bool IsEdge(int x, int y)
        {
            return x == 0 || y == 0 || x == gridWidth - 1 || y == gridHeight - 1;
        }

        public void Occupy(int gridX, int gridY, int radius)
        {
            // Cells hold no owner, so Occupy and Remove set or clear every in-bounds cell of the
            // square; SetGridStat drops cells outside the grid.
            for (int x = -radius; x <= radius; x++)
            {
                for (int y = -radius; y <= radius; y++)
                {
                    SetGridStat(gridX + x, gridY + y, true);
                }
            }
        }

        public void Remove(int gridX, int gridY, int radius)
        {
            for (int x = -radius; x <= radius; x++)
            {
                for (int y = -radius; y <= radius; y++)
                {
                    SetGridStat(gridX + x, gridY + y, false);                    
                }
            }
        }

        private void SetGridStat(int gridX, int gridY, bool occupy)
        {
            if (gridX < 0 || gridY < 0 || gridX >= gridWidth || gridY >= gridHeight)
                return;

            gridSlotTaken[gridX, gridY] = occupy;
        }
        #endregion

        public int[] GetGridPos(Vector3 worldPosition)
        {
            float diffX = worldPosition.x - center.x;
            float diffY = worldPosition.z - center.z;
           
            // The offset from the center in cells is rounded, shifted by half the grid and
            // clamped; e.g. width 20, cell width 1, center x 0: world x 3.4 gives 3 + 10 = 13, and
            // x -15 gives -5, clamped to 0.
            int detectGridX = Mathf.RoundToInt(diffX / checkerWidth) + gridWidth / 2;
            int detectGridY = Mathf.RoundToInt(diffY / checkerHeight) + gridHeight / 2;

            detectGridX = Mathf.Clamp(detectGridX, 0, gridWidth - 1);
            detectGridY = Mathf.Clamp(detectGridY, 0, gridHeight - 1);            

            return new int[2] { detectGridX, detectGridY };
        }

        public Vector3 GridPosToWorldPos(int gridX, int gridY)
        {
            // Inverse of GetGridPos with the same integer half-width, so cell 13 gives (13 - 10) *
            // 1 + 0 = 3; Y is always 0, so callers keep their own height.
            float deltaX = (gridX - gridWidth / 2) * checkerWidth + center.x;
            float deltaY = (gridY - gridHeight / 2) * checkerHeight + center.z;
            return new Vector3(deltaX, 0 , deltaY);
        }
    }
}
