/*
 * Holds one side of a battle: its heroes, foot soldiers, defense towers, resource points, resource
 * total and the battle stats gathered for it. The constructor subscribes to damage and heal
 * notifications, and OnLoadGameTeam must run before StartCombat. Loading reads the room's troop
 * list into items, creates a hero object per troop item at the team's spawn points, and creates a
 * stat entry per hero. During play, network destroy messages route through OnClientUnitDestroy to
 * soldier, hero or tower handling by combat type. An AI-driven team retargets its heroes each
 * Update from their hate tables and a shared team target.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Data;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    public class TeamManager
    {
        private CombatMap combatMap;
        public int TeamId { get; private set; }
        public int MasterId { get; private set; }
        /// <summary>
        /// Counts soldiers whose stats are not dead; KillSoldier removes soldiers from the list, so
        /// this normally equals the list size unless a soldier dies without a destroy message.
        /// </summary>
        public int FootSoldierNum
        {
            get {
                int count = 0;
                foreach (TroopUnit un in teamSoldiers)
                {
                    if (!un.UnitStats.IsDead)
                        count++;
                }
                return count;
            }
        }
        /// <summary>
        /// The balance is kept as a float, so this truncates toward zero, e.g. 12.9 reads as 12.
        /// </summary>
        public int Resource { get { return (int)res; } }
        public int ResourcePointNum { get { return resPoints.Count; } }

        private Transform[] spawnPoints;
        public UnitBase Castle { get; set; }

        private float res;

        /// <summary>
        /// Filled by LoadTroopConfig only for troops built from room data, so in a campaign the
        /// local master's own troops do not appear here.
        /// </summary>
        private List<FensaRo.Garrison.Utils.MySqlSerialization.TroopData> teamTroopData = new List<FensaRo.Garrison.Utils.MySqlSerialization.TroopData>();
        private List<TroopItem> teamTroopCollection = new List<TroopItem>();
        public List<TroopItem> TeamTroopCollection { get { return teamTroopCollection; } }
        public List<FensaRo.Garrison.Utils.MySqlSerialization.TroopData> TeamTroopData { get { return teamTroopData; } }
        // collected stats during battle for a team
        public TeamStat TeamCollectedStat { get; set; }

        #region Hero releated
        private List<TroopUnit> teamTroops = new List<TroopUnit>();
        private List<TroopUnit> teamSoldiers = new List<TroopUnit>();
        /// <summary>
        /// Counts live heroes only; the Heroes list itself also keeps dead ones, which GetStatue
        /// treats as statues.
        /// </summary>
        public int HeroNum { get { return teamTroops.FindAll(o => !o.UnitStats.IsDead).Count; } }
        public List<TroopUnit> Heroes { get { return teamTroops; } }
        private Dictionary<int, FormationHelper> teamTroopFormations = new Dictionary<int, FormationHelper>();
        public Dictionary<int, FormationHelper> TroopFormations
        {
            get { return teamTroopFormations; }
        }

        public RoomPlayerInfo PlayerInfo { get; set; }
        #endregion

        #region Defense towers releated
        /// <summary>
        /// Public and not read or written anywhere in this class.
        /// </summary>
        public List<UnitBase> OvertimeDestroyedTowers = new List<UnitBase>();
        private List<UnitBase> teamDefenseTowers = new List<UnitBase>();
        public int TeamDefenseTowerCount { get { return teamDefenseTowers.FindAll(d => !d.UnitStats.IsDead).Count; } }
        /// <summary>
        /// Returns the live list, not a copy, so callers can change the tower set.
        /// </summary>
        public List<UnitBase> towers { get { return teamDefenseTowers; } }
        #endregion

        #region Selection releated
        public List<TroopUnit> SelectedHeroes
        {
            // Every hero must carry a PlayerInputManager component, or GetComponent returns null
            // and the check throws; inactive heroes never count as selected.
            get { return teamTroops.FindAll(x => x.gameObject.activeSelf && x.GetComponent<PlayerInputManager>().IsTroopSelected); }
        }
        #endregion

        #region Farm releated
        private List<ResUnit> resPoints = new List<ResUnit>();
        public List<ResUnit> TeamResPoints { get { return resPoints; } }
        #endregion

        #region Team AI releated

        public List<TroopUnit> TeamSoldiers
        {
            get { return teamSoldiers; }
        }

        public TeamAI teamAI { get; protected set; }

        /// <summary>
        /// Defense is 1, so Farm is 2 and Attack is 3.
        /// </summary>
        public enum TeamStrategy
        { Defense = 1, Farm, Attack }

        TeamStrategy currentStrategy = TeamStrategy.Farm;
        #endregion


        #region load/start game
        /// <summary>
        /// Subscribes to notifications right away, so each instance keeps receiving damage and heal
        /// events until UnRegisterEvent is called.
        /// </summary>
        public TeamManager(CombatMap combatMapView, int teamId, int masterId, RoomPlayerInfo playerInfo = null)
        {
            combatMap = combatMapView;
            TeamId = teamId;
            MasterId = masterId;
            this.PlayerInfo = playerInfo;
            RegisterEvent();
        }

        /// <summary>
        /// Order matters: spawn points must be set before LoadTroop places heroes, and
        /// LoadTroopConfig must fill the item collection and create TeamCollectedStat before
        /// LoadTroop and InitializeTroopStats read them. The combatType argument is not used; the
        /// type is read from GameFlow's settings.
        /// </summary>
        public void OnLoadGameTeam (CombatType combatType)
        {
            spawnPoints = combatMap.GetSpawnPointsByTeamId(TeamId);
            LoadTroopConfig();
            LoadTroop();
            InitializeTroopStats();
        }

        /// <summary>
        /// The cast assumes every registered tower is a DefenseTowerUnit; any other UnitBase in the
        /// list gives null and throws.
        /// </summary>
        public void StartCombat()
        {
            foreach (UnitBase unitbase in teamDefenseTowers)
            {
                (unitbase as DefenseTowerUnit).StartSpawnFS();
            }

            //only AI team needs this, local team AI will be controlled by controller
            if (CombatManager.Instance.LocalTeam != this && GameRoom.Instance.IsRobotPlaying && TeamId != 0)
            {
                // Only teams that are not the local team, during a robot game, and with a nonzero
                // team id get a TeamAI; Update checks for it.
                teamAI = new TeamAI(this);
                teamAI.Init();
            }
        }

        /// <summary>
        /// Hero commands run only once an AI exists and SetTeamTarget has given a team target.
        /// </summary>
        public void Update ()
        {
            if (teamAI != null && teamTarget != null)
            {
                UpdateHeroCommand();
            }
        }

        public void StartTutorialCombat(System.Action spawnAction)
        {
            foreach (UnitBase unitbase in teamDefenseTowers)
            {
                (unitbase as DefenseTowerUnit).StartSpawnTutorialFS(spawnAction);
            }
        }

        /// <summary>
        /// True when the collection already holds an item with this id.
        /// </summary>
        public bool IsUnicTroop(int itemId)
        {
            return teamTroopCollection.Find(t => itemId == t.ItemId) != null;
        }

        public int TroopCount
        {
            get
            {
                int counter = 0;
                foreach (TroopUnit un in teamTroops)
                {
                    if (!un.UnitStats.IsDead)
                        counter++;
                }
                // Live heroes plus live foot soldiers; e.g. 3 live heroes and 5 live soldiers give
                // 8.
                return counter + FootSoldierNum;
            }
        }
        /// <summary>
        /// Walks the item collection in order and skips items that are not troops. The spawn index
        /// only advances for troop items, so spawnPoints needs at least as many entries as there
        /// are troop items.
        /// </summary>
        private void LoadTroop()
        {
            bool isLocal = TeamId == GameRoom.Instance.LocalTeamId;
            int spawnPointIndex = 0;

            for (int i = 0; i < teamTroopCollection.Count; ++i)
            {
                TroopItem troopItem = teamTroopCollection[i];
                if (troopItem.ItemType != ItemType.TROOP)
                    continue;

                TroopUnit troop = CreateHeroInstance(isLocal, TeamId, spawnPoints[spawnPointIndex].position, 0, Vector3.one, troopItem);
                AddTroop(troop);
                ++spawnPointIndex;

                // In PVP the room player's stored HP for this troop overrides the default; Find
                // must return a match or the HitPoints read throws.
                var type = GameFlow.Instance._CombatSettings.Type;
                switch (type)
                {
                    case CombatType.PVP:
                        RoomPlayerInfo player = GameRoom.Instance.GetPlayerInfo(MasterId);
                        int troopID = troopItem.ItemId;
                        float troopHp = player.Troops.Find(o => o.ItemID == troopID).HitPoints;
                        troop.UnitStats.ApplyGameRoomData(troopHp);
                        break;
                    case CombatType.QUICKMATCH:
                        break;
                    default:
                        break;
                }

                troop.ApplySkillData(troopItem.skills);

                // QuickMatch heroes start visible in idle; in other modes they start inactive and
                // are shown later.
                if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
                {
                    troop.TroopAnimationManager.Play(AnimState.Idle);
                }
                else
                {
                    troop.gameObject.SetActive(false);
                }

                // Faces each hero toward the map origin.
                troop.transform.LookAt(Vector3.zero);
                // Lowers HP by its full current amount, so each hero starts at zero; GetStatue and
                // RespawnTutorialTroop look for dead heroes to bring back.
                troop.UnitStats.HP_Decrease(troop.UnitStats.CurHp);
            }
        }

        /// <summary>
        /// Builds a fresh TeamStat, then turns each room troop into a TroopItem. In a campaign, the
        /// local master's own troops come from the inventory and any missing id is logged and
        /// skipped. Every other troop is rebuilt from room data into a TroopData record and a new
        /// item. Always returns true, and the caller ignores the result.
        /// </summary>
        private bool LoadTroopConfig()
        {
            TeamCollectedStat = new TeamStat();
            TeamCollectedStat.AllTroopStats = new System.Collections.Generic.Dictionary<int, TroopStat>();
            List<RoomTroopData> rts = GameRoom.Instance.GetPlayerInfo(MasterId).Troops;
            foreach (RoomTroopData rt in rts)
            {
                if (GameFlow.Instance._CombatSettings.Type == CombatType.CAMPAIGN && MasterId == NetworkManager.Instance.Client.MasterID)
                {
                    TroopItem item = (TroopItem)InventoryManager.Instance.GetItemById(rt.ItemID);
                    if (item == null)
                    {
                        Debug.LogError("Can not find target troop with ID " + rt.ItemID);
                        continue;
                    }
                    teamTroopCollection.Add(item);
                }
                else
                {
                    ItemType itemtype = ItemManager.Instance.GetItemTypeById(rt.ItemID);

                    // QuickMatch drops Enemy-type items from this team's roster.
                    if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH && itemtype == ItemType.Enemy)
                        continue;

                    FensaRo.Garrison.Utils.MySqlSerialization.TroopData td = new FensaRo.Garrison.Utils.MySqlSerialization.TroopData();
                    td.itemid = rt.ItemID;
                    td.lvl = rt.Level;
                    td.frags = rt.FragsEquipped;
                    td.runes = rt.RunesEquipped;
                    td.runewords = rt.RunewordsEquipped;
                    td.skills = rt.Skills;
                    td.formation = rt.Formation;
                    teamTroopData.Add(td);
                    TroopItem item = InventoryManager.Instance.CreateTroopItem(td, false);
                    teamTroopCollection.Add(item);
                }
            }
            return true;
        }

        /// <summary>
        /// Spawns the prefab stored under the upper-cased TroopType name under the shared troops
        /// root, then renames and initializes it. The PrefabDictionary lookup throws if no prefab
        /// has that key.
        /// </summary>
        private TroopUnit CreateHeroInstance(bool isLocal, int teamId, Vector3 pos, float YRot, Vector3 scale, TroopItem item)
        {
            string db_id = item.TroopType.ToString().ToUpper();
            GameObject prefabGO = CombatManager.Instance.PrefabDictionary[db_id];
            GameObject troopGO = GameObject.Instantiate(prefabGO);
            troopGO.transform.parent = CombatManager.Instance.TroopsRoot.transform;
            troopGO.transform.position = pos;
            troopGO.transform.rotation = Quaternion.Euler(0, YRot, 0);
            troopGO.transform.localScale = scale;
            string name = string.Format("[id{0}][team{1}]{2}", 0, teamId, troopGO.name);
            // Cuts the last 7 characters, which is the length of the "(Clone)" suffix Unity adds
            // on Instantiate.
            name = name.Substring(0, name.Length - 7);
            troopGO.name = name;
            TroopUnit unit = troopGO.GetComponent<TroopUnit>();
            // The network id passed here is 0, the same value written into the name.
            unit.Initialize(isLocal, 0, teamId, item);
            return unit;
        }

        #endregion

        #region Resources

        public void AddRespoint(ResUnit unit)
        {
            resPoints.Add(unit);
        }

        public void RemoveRespoint(ResUnit unit)
        {
            resPoints.Remove(unit);
        }

        /// <summary>
        /// Overwrites the local balance with the given value; unlike SpendLocalResource, it does
        /// not touch the room or the UI.
        /// </summary>
        public void SyncResource(int amount)
        {
            this.res = amount;
        }

        /// <summary>
        /// When the balance is too low it only warns and still subtracts, so res can go negative.
        /// In a campaign, the new value is also pushed to the room. The resource view refreshes in
        /// every mode.
        /// </summary>
        public void SpendLocalResource(int amount)
        {
            if (res < amount)
            {
                Debug.LogWarning("local resource is not enough to spend, this should never happen, check the game logic");
            }
            res -= amount;
            if (GameFlow.Instance._CombatSettings.Type == FensaRo.Garrison.Utils.MySqlSerialization.CombatType.CAMPAIGN)
            {
                GameRoom.Instance.SetPlayerResource(MasterId, (int)res);
            }
            CombatManager.Instance._UI._CombatView.UpdateResourcesView();
        }

        #endregion

        #region manager hero

        /// <summary>
        /// Spawns at the spawn point matching the troop's index in the collection, capped to the
        /// last point. For example, index 4 with 3 spawn points uses point 2. The troop must be in
        /// the collection, since a missing one gives index -1. The request is sent before the mana
        /// cost is charged.
        /// </summary>
        public void RespawnTroop(TroopItem troop)
        {
            int dpIndex = teamTroopCollection.FindIndex(o => o.ItemId == troop.ItemId);
            dpIndex = Mathf.Min(dpIndex, spawnPoints.Length - 1);
            CombatManager.Instance.ReqSpawnTroop(spawnPoints[dpIndex].position, 0, troop.ItemId, TeamId);
            SpendLocalResource(troop.troopInfo.element.mana);
        }

        public TroopUnit GetStatue (int itemId)
        {
            TroopUnit troop = teamTroops.Find (t => t.ItemID == itemId);
            // Only a hero that exists and is dead counts as a statue; a live or unknown hero gives
            // null.
            return troop != null && troop.UnitStats.IsDead ? troop : null;
        }

        /// <summary>
        /// Replacing in place keeps the earlier hero's index, so positions in teamTroops stay
        /// stable. Null slots are skipped and never match.
        /// </summary>
        public void AddTroop(TroopUnit troop)
        {
            // hack, avoid add same type troops twice in local match
            for (int i = 0; i < teamTroops.Count; ++i)
            {
                if (teamTroops[i] != null && troop.TroopType == teamTroops[i].TroopType)
                {
                    teamTroops[i] = troop;
                    return;
                }
            }
            teamTroops.Add(troop);
        }

        public TroopUnit GetHeroByType(ItemIDRef type)
        {
            TroopUnit hero = teamTroops.Find(h => h.TroopType == type);
            return hero;
        }
        #endregion

        #region defense tower
        /// <summary>
        /// A duplicate is rejected before anything is applied. Without a troop item, skills come
        /// from the collection entry with item id 5000, which must exist or the skills read throws.
        /// </summary>
        public void AddDefenseTower(UnitBase unit, TroopItem troopItem = null)
        {
            if (teamDefenseTowers.Contains(unit))
            {
                Debug.LogWarning("Unit already exist!");
                return;
            }
            teamDefenseTowers.Add(unit);
            if (troopItem != null)
            {
                unit.ApplySkillData(troopItem.skills);
            }
            else
            {
                troopItem = GetTroopByItemID(5000);
                unit.ApplySkillData(troopItem.skills);
            }
        }
        #endregion

        #region kill
        /// <summary>
        /// Tries each kind of unit in turn and stops at the first list that claims the network id.
        /// In campaign and PVP the order is soldier, then hero (hidden and moved back to spawn),
        /// then tower. An id that matches none is silently ignored.
        /// </summary>
        public void OnClientUnitDestroy(int networkId)
        {
            switch (GameFlow.Instance._CombatSettings.Type)
            {
                case CombatType.CAMPAIGN:
                case CombatType.PVP:
                    {
                        if (KillSoldier(networkId))
                        {
                            break;
                        }
                        if (FossilizeUnit(networkId))
                        {
                            break;
                        }
                        if (DestroyDenfenseTowers(networkId))
                        {
                            break;
                        }
                        break;
                    }
                // QuickMatch only checks towers and heroes, and removes the hero from the list
                // instead of keeping it as a statue.
                case CombatType.QUICKMATCH:
                    {
                        if (DestroyDenfenseTowers(networkId))
                        {
                            break;
                        }
                        QMDestroyTroop(networkId);
                        break;
                    }
                // For the local team, Casual behaves like campaign. For other teams, a destroyed
                // hero is removed and its object destroyed, so it cannot be respawned as a statue.
                case CombatType.CASUAL:
                    {
                        if (TeamId == GameRoom.Instance.LocalTeamId)
                        {
                            if (KillSoldier(networkId))
                            {
                                break;
                            }
                            if (FossilizeUnit(networkId))
                            {
                                break;
                            }
                            if (DestroyDenfenseTowers(networkId))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (KillSoldier(networkId))
                            {
                                break;
                            }
                            if (DestroyDenfenseTowers(networkId))
                            {
                                break;
                            }
                            //find unit
                            TroopUnit troopUnit = null;
                            troopUnit = teamTroops.Find(x => x.NetworkID.Equals(networkId));

                            if (troopUnit != null)
                            {
                                teamTroops.Remove(troopUnit);
                                SpawnBuff.Destroy(troopUnit.gameObject);
                            }
                            else
                            {
                                Debug.LogWarning("Cannot find unit [networkId] : " + networkId);
                                return;
                            }
                        }
                        break;
                    }
                default:
                    {
                        Debug.LogError(string.Format("unsupported game type: " + GameFlow.Instance._CombatSettings.Type.ToString()));
                        break;
                    }
            }
        }

        /// <summary>
        /// Selects every live hero through its input manager and UI manager; dead heroes are left
        /// as they are.
        /// </summary>
        public void SelectAll()
        {
            foreach (var troop in teamTroops)
            {
                if (troop.UnitStats.IsDead)
                    continue;
                troop.GetComponent<PlayerInputManager>().OnPlayerSelected(false);
                troop.GetComponentInChildren<UnitUIManager>().OnPlayerSelected();
            }
        }

        /// <summary>
        /// Keeps the hero in teamTroops but hides it and moves it to the spawn point at its own
        /// list index. spawnPoints therefore needs an entry for every hero index.
        /// </summary>
        private bool FossilizeUnit(int networkId)
        {
            //find unit
            for (int i = 0; i < teamTroops.Count; i++)
            {
                if (teamTroops[i].NetworkID == networkId)
                {
                    teamTroops[i].gameObject.SetActive(false);
                    Debug.LogWarning(string.Format("kill unit{0}", teamTroops[i].gameObject.name));
                    teamTroops[i].transform.position = spawnPoints[i].position;
                    teamTroops[i].transform.LookAt(Vector3.zero);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Destroying any one tower clears the castle's invincibility, so Castle must be assigned
        /// before a tower destroy message arrives.
        /// </summary>
        private bool DestroyDenfenseTowers(int networkId)
        {
            bool success = false;
            UnitBase unit = teamDefenseTowers.Find(x => x.NetworkID.Equals(networkId));
            if (unit != null)
            {
                TowerAI ai = unit.gameObject.GetComponent<TowerAI>();
                if (ai != null)
                {
                    ai.GrayOutDefenseTower();
                }
                success = true;
                Castle.Invincible = false;
            }
            return success;
        }

        /// <summary>
        /// Unlike FossilizeUnit, this takes the hero out of the list and only hides its object.
        /// </summary>
        private void QMDestroyTroop(int networkId)
        {
            //find unit
            TroopUnit unit = null;
            unit = teamTroops.Find(x => x.NetworkID.Equals(networkId));

            if (unit != null)
            {
                teamTroops.Remove(unit);
                unit.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogWarning("Cannot find unit [networkId] : " + networkId);
                return;
            }
        }
        #endregion

        #region Tutorial AI logic

        /// <summary>
        /// Sends each hero except bandits to the enemy castle at the same offset it has from its
        /// own castle. For example, a hero 3 units east of its castle heads 3 units east of the
        /// enemy castle. Team 1 targets team 2, and any other id targets team 1.
        /// </summary>
        public void StartQuickMatchAI()
        {
            int otherTeamId = TeamId == 1 ? 2 : 1;
            var mycastlePos = combatMap.GetCastlePoint(TeamId).position;
            var othercastlePos = combatMap.GetCastlePoint(otherTeamId).position;
            for (int i = 0; i < teamTroops.Count; ++i)
            {
                if (teamTroops[i] != null && teamTroops[i].TroopType != ItemIDRef.BANDIT)
                {
                    var destList = new List<Vector3>();
                    Vector3 offset = teamTroops[i].transform.position - mycastlePos;
                    Vector3 dest = othercastlePos + offset;
                    destList.Add(dest);
                    teamTroops[i].TroopAI.SetDestList(destList);
                }
            }
        }

        /// <summary>
        /// Does nothing for the local team. Otherwise it respawns the first statue in collection
        /// order, so at most one troop per call.
        /// </summary>
        public void RespawnTutorialTroop()
        {
            if (CombatManager.Instance.LocalTeam == this)
                return;

            foreach (var item in TeamTroopCollection)
            {
                TroopUnit statue = GetStatue(item.ItemId);
                if (statue != null)
                {
                    RespawnTroop(item);
                    // do not respawn another one
                    break;
                }
            }
        }

        #endregion

        #region Soldier

        /// <summary>
        /// Re-evaluates only when this team has an AI.
        /// </summary>
        public void OnBattleFieldChange()
        {
            if (teamAI != null)
                teamAI.Evaluate();
        }

        // spawn soldiers from defense towers up to the foot soldier limit
        public void ReqSpawnTowerFootSoldier(Vector3 pos)
        {
            // The limit is checked against the soldier list size; the spawned soldier is added
            // later through AddSoldier, so several requests in quick succession can all pass this
            // check.
            if (teamSoldiers.Count >= GarrisonSingleton<GameSettingsManager>.Instance.Settings.fslimit)
                return;

            TroopItem fsItem = GetTroopByItemID((int)ItemIDRef.FOOTSOLDIER);
            CombatManager.Instance.ReqSpawnTroop(pos, 0, (int)ItemIDRef.FOOTSOLDIER, TeamId);
        }

        public void AddSoldier(TroopUnit soldier)
        {
            teamSoldiers.Add(soldier);
            soldier.transform.LookAt(Vector3.zero);
        }

        /// <summary>
        /// The overload taking a network id reports whether the id belonged to a soldier, which
        /// OnClientUnitDestroy uses to stop its chain of checks.
        /// </summary>
        private bool KillSoldier (int networkId)
        {
            var soldier = teamSoldiers.Find(s => s.NetworkID == networkId);
            if (soldier == null)
                return false;
            KillSoldier(soldier);
            return true;
        }

        private void KillSoldier(TroopUnit soldier)
        {
            teamSoldiers.Remove(soldier);
            SpawnBuff.Destroy(soldier.gameObject);
        }

        /// <summary>
        /// Returns the oldest soldier still listed, or null when there are none.
        /// </summary>
        public TroopUnit GetASoldier()
        {
            if (teamSoldiers.Count == 0)
                return null;
            return teamSoldiers[0];
        }

        #endregion

        #region // hero AI

        /// <summary>
        /// First pass collects, per live hero, the unit it hates most, keyed by network id in x
        /// with a counter in y. A lookup miss returns a default vector with x 0, which is how a new
        /// entry is detected. The list is then sorted by y ascending. Second pass gives each live
        /// hero without a hero target the nearest collected unit within its attack plus view range.
        /// If none qualifies, the hero takes the team target when valid, or moves to defend it.
        /// </summary>
        public void UpdateHeroCommand()
        {
            List<Vector2> attackedTarget = new List<Vector2>();

            foreach (TroopUnit hero in Heroes)
            {
                if (hero.UnitStats.IsDead)
                {
                    continue;
                }

                UnitBase target = FindTarget(hero);
                if (target != null)
                {
                    Vector2 targetAttack = attackedTarget.Find(o => o.x == target.NetworkID);
                    if (targetAttack.x == 0)
                    {
                        targetAttack = new Vector2(target.NetworkID, 1);
                        attackedTarget.Add(targetAttack);
                    }
                    targetAttack.y++;
                }
            }

            attackedTarget.Sort((a, b) => a.y.CompareTo(b.y));

            foreach (TroopUnit hero in Heroes)
            {
                if (hero.UnitStats.IsDead)
                {
                    continue;
                }

                // A hero already aiming at a TroopUnit keeps its current target; aims at towers or
                // other units can be replaced.
                if (hero.TroopAI.IsAimTargetUnit && hero.TroopAI.TargetUnitBase is TroopUnit)
                {
                    // if hero aim a valid target, do not interrupt his action
                    continue;
                }

                UnitBase aim = null;
                float distance = float.PositiveInfinity;

                foreach(Vector2 target in attackedTarget)
                {
                    // GetTroopById must still resolve every collected id here, since the position
                    // read does not check for null.
                    UnitBase targetUnit = CombatUnitManager.Instance.GetTroopById((int)target.x);
                    float dist = (targetUnit.transform.position - hero.transform.position).magnitude;
                    if (dist < hero.UnitStats.AttackRange + hero.UnitStats.ViewRange && dist < distance)
                    {
                        aim = targetUnit;
                        distance = dist;
                    }
                }

                if (aim != null)
                {
                    hero.TroopAI.OnPlayerCommandSetTarget(aim);
                }
                else
                {
                    if (hero.TroopAI.IsValidTarget(teamTarget))
                    {
                        hero.TroopAI.OnPlayerCommandSetTarget(teamTarget);
                    }
                    else
                    {
                        DefendTarget(hero, teamTarget);
                    }
                }
            }
        }

        private void DefendTarget(TroopUnit hero, UnitBase target)
        {
            float distance = (hero.transform.position - target.transform.position).magnitude;
            // A hero counts as close enough when within both body ranges plus 1; e.g. body ranges
            // 2 and 1 give 4. Then it idles, and otherwise it walks to the target.
            if (distance <= target.UnitStats.BodyRange + hero.UnitStats.BodyRange + 1)
            {
                hero.TroopAI.Btree_OnIdle();
            }
            else
            {
                hero.TroopAI.OnPlayerCommandMove(target.transform.position);
            }
        }

        /// <summary>
        /// Null until SetTeamTarget runs; Update skips hero commands while it is null.
        /// </summary>
        UnitBase teamTarget;

        /// <summary>
        /// The object must carry a UnitBase component, or the team target stays null.
        /// </summary>
        public void SetTeamTarget(GameObject unit)
        {
            teamTarget = unit.GetComponent<UnitBase>();
        }

        /// <summary>
        /// Picks the known unit with the strictly highest hate. Ties keep the first unit found, ids
        /// that no longer resolve are skipped, and all hate at 0 or below gives null.
        /// </summary>
        private UnitBase FindTarget(TroopUnit hero)
        {
            Dictionary<int, int> hateTable = hero.TroopAI.GetHateTable();

            int highestHate = 0;
            UnitBase target = null;

            foreach (int key in hateTable.Keys)
            {
                UnitBase unit = CombatUnitManager.Instance.GetTroopById(key);
                if (unit == null)
                {
                    continue;
                }
                if (highestHate < hateTable[key])
                {
                    target = unit;
                    highestHate = hateTable[key];
                }
            }
            return target;
        }

        /// <summary>
        /// Averages live hero positions on the ground plane; e.g. heroes at (0,5,0) and (4,1,2)
        /// give (2,0,1). With no live heroes it returns zero.
        /// </summary>
        public Vector3 GetTeamCenter()
        {
            Vector3 center = Vector3.zero;
            int count = 0;
            foreach (var hero in Heroes)
            {
                if (!hero.UnitStats.IsDead)
                {
                    center += hero.transform.position;
                    count++;
                }
            }
            center.y = 0;
            return count > 0 ? center / count : center;
        }
        #endregion

        /// <summary>
        /// Clears item data and destroys every hero object; soldiers, towers and resource points
        /// are left as they are.
        /// </summary>
        public void QuickMatchCleanUp()
        {
            teamTroopData.Clear();
            teamTroopCollection.Clear();
            foreach (TroopUnit tu in teamTroops)
            {
                GameObject.Destroy(tu.gameObject);
            }
            teamTroops.Clear();
        }

        /// <summary>
        /// Also true when the team has no heroes at all.
        /// </summary>
        public bool AllHeroDead()
        {
            bool allDead = true;
            foreach (TroopUnit hero in teamTroops)
            {
                if (!hero.UnitStats.IsDead)
                {
                    allDead = false;
                }
            }
            return allDead;
        }


        /// <summary>
        /// Checks only the first hero with this item id.
        /// </summary>
        public bool HasTroop(int itemId)
        {
            TroopUnit troop = teamTroops.Find(o => o.ItemID == itemId);
            return troop != null && !troop.UnitStats.IsDead;
        }

        public TroopItem GetTroopByItemID(int itemID)
        {
            return teamTroopCollection.Find(x => x.ItemId == itemID);
        }

        /// <summary>
        /// Enabling adds a FormationHelper to each hero and maps it by item id. Dictionary.Add
        /// throws if an id is already mapped, so enable must not run twice without a disable
        /// between. On disable, the local team finishes any drag before each helper is destroyed
        /// and unmapped.
        /// </summary>
        public void TroopFormationHelperSwitch(bool enable)
        {
            if (enable)
            {
                foreach (TroopUnit troop in teamTroops)
                {
                    if (troop.TroopType != ItemIDRef.CASTLE || troop.TroopType != ItemIDRef.RESOURCEPOINT)
                    {
                        FormationHelper fh = troop.gameObject.AddComponent<FormationHelper>();
                        teamTroopFormations.Add(troop.ItemID, fh);
                    }
                }
            }
            else
            {
                foreach (TroopUnit troop in teamTroops)
                {
                    if (troop.TroopType != ItemIDRef.CASTLE || troop.TroopType != ItemIDRef.RESOURCEPOINT)
                    {
                        FormationHelper fh = troop.gameObject.GetComponent<FormationHelper>();
                        if (fh != null)
                        {
                            if (TeamId == CombatManager.Instance.LocalTeam.TeamId)
                                fh.OnDragEnd();
                            MonoBehaviour.Destroy(fh);
                            teamTroopFormations.Remove(troop.ItemID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one entry per hero in list order as "itemId,x-y"; e.g. item 12 at (3,4) gives
        /// "12,3-4". A hero without a two-element coordinate gives an empty string. A count
        /// mismatch or missing mapping gives null.
        /// </summary>
        public string[] TeamFormationString()
        {
            if (teamTroopFormations.Count != teamTroops.Count)
            {
                Debug.LogError("Team troop formation does not match team troops!");
                return null;
            }
            else
            {
                string[] result = new string[teamTroops.Count];
                for (int i = 0; i < teamTroops.Count; i++)
                {
                    if (!teamTroopFormations.ContainsKey(teamTroops[i].ItemID))
                    {
                        Debug.LogError("Team troop formation info is not complete!");
                        return null;
                    }
                    if (teamTroopFormations[teamTroops[i].ItemID].Coordinate == null || teamTroopFormations[teamTroops[i].ItemID].Coordinate.Length != 2)
                        result[i] = string.Empty;
                    else
                        result[i] = string.Format("{0},{1}-{2}",
                            teamTroops[i].ItemID,
                            teamTroopFormations[teamTroops[i].ItemID].Coordinate[0], teamTroopFormations[teamTroops[i].ItemID].Coordinate[1]);
                }
                return result;
            }
        }

        /// <summary>
        /// The same handler serves both damage and heal; the sign of the amount tells them apart.
        /// </summary>
        public void RegisterEvent()
        {
            Notification.AddListener("TROOP_TAKE_DAMAGE", UpdateTroopDamageOrHeal);
            Notification.AddListener("TROOP_TAKE_HEAL", UpdateTroopDamageOrHeal);
        }

        public void UnRegisterEvent()
        {
            Notification.RemoveListener("TROOP_TAKE_DAMAGE", UpdateTroopDamageOrHeal);
            Notification.RemoveListener("TROOP_TAKE_HEAL", UpdateTroopDamageOrHeal);
        }

        /// <summary>
        /// Adds a stat entry for each hero-type item, skipping foot soldiers, castle, resource
        /// points and towers. Dictionary.Add throws on a repeated item id, and TeamCollectedStat
        /// must already exist from LoadTroopConfig.
        /// </summary>
        public void InitializeTroopStats()
        {
            foreach (TroopItem troop in teamTroopCollection)
            {
                if (troop.TroopType == ItemIDRef.FOOTSOLDIER || troop.TroopType == ItemIDRef.CASTLE || troop.TroopType == ItemIDRef.RESOURCEPOINT || troop.TroopType == ItemIDRef.DEFENSETOWER)
                    continue;

                var info = new TroopStat();
                TeamCollectedStat.AllTroopStats.Add(troop.ItemId, info);
            }
        }

        /// <summary>
        /// Ignores team 0 and foot soldier deaths, and shows a kill notice only on the local team.
        /// It records a death when this team lost the unit, or else a kill when a non-soldier of
        /// this team made it.
        /// </summary>
        internal void UpdateTroopDeathOrKill(UnitBaseInfo deathTroop, UnitBaseInfo killerTroop)
        {
            if (TeamId == 0) { return; }
            if (deathTroop.TroopType == ItemIDRef.FOOTSOLDIER)
                return;
            if (TeamId == CombatManager.Instance.LocalTeamId)
            {
                CombatManager.Instance._UI._CombatView.CreateNewKillNotice(deathTroop, killerTroop);
            }
            if (deathTroop.TeamID == TeamId)
            {
                this.TeamCollectedStat.UpdateTeamStat(deathTroop, TroopStatType.TROOPDEATH, 1f);
            }
            else if (killerTroop.TeamID == TeamId && killerTroop.TroopType != ItemIDRef.FOOTSOLDIER)
            {

                this.TeamCollectedStat.UpdateTeamStat(killerTroop, TroopStatType.TROOPKILL, 1f);
            }

        }
        /// <summary>
        /// The payload holds target id at 0, amount at 1, source id at 2 and a kill flag at 3; a
        /// negative amount is a heal. Both ids must resolve to base info. Each kill reaches
        /// UpdateTroopDeathOrKill at most once per manager: from the victim side when this team
        /// lost the unit, or from the killer side when the victim was an enemy.
        /// </summary>
        internal void UpdateTroopDamageOrHeal(EventInfo obj)
        {
            int deathNetworkID = obj.Get<int>(0);
            int killerNetworkID = obj.Get<int>(2);

            UnitBaseInfo deathTroop = CombatUnitManager.Instance.GetTroopBaseInfoById(deathNetworkID);
            UnitBaseInfo killerTroop = CombatUnitManager.Instance.GetTroopBaseInfoById(killerNetworkID);

            float amount = obj.Get<float>(1);
            bool shouldIncreaseKillCount = obj.Get<bool>(3);

            if (deathTroop.TeamID == TeamId && amount > 0 && shouldIncreaseKillCount)
                this.UpdateTroopDeathOrKill(deathTroop, killerTroop);
            if (killerTroop.TeamID == TeamId)
            {
                if (amount < 0)
                    this.TeamCollectedStat.UpdateTeamStat(killerTroop, TroopStatType.TROOPHEAL, -amount);
                else if (amount > 0 && deathTroop.TeamID != TeamId)
                {
                    this.TeamCollectedStat.UpdateTeamStat(killerTroop, TroopStatType.TROOPDAMAGE, amount);
                    if (shouldIncreaseKillCount)
                        this.UpdateTroopDeathOrKill(deathTroop, killerTroop);
                }
            }

            // Building health is (HP - amount) / MAXHP; e.g. HP 800, amount 200 and MAXHP 1000
            // give 0.6. Every manager that gets the event sends this update.
            if (deathTroop.TroopType == ItemIDRef.CASTLE || deathTroop.TroopType == ItemIDRef.DEFENSETOWER)
            {
                bool isLocalPlayerTower = deathTroop.TeamID == CombatManager.Instance.LocalTeamId;
                float towerHpPercent = (deathTroop.HP - amount) / deathTroop.MAXHP;
                CombatManager.Instance._UI._CombatView.UpdateBuildingUIHealthPercentage(isLocalPlayerTower, deathNetworkID, towerHpPercent);
            }
        }
    }
}
