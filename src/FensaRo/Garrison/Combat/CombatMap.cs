/*
 * Holds one combat map's scene references (spawn areas, castle points, resource and tower points,
 * paths and a spawn-area marker) and hands them out by team or id through a static Instance set in
 * Awake. Paths are built at runtime by SetupPaths and looked up by id. Each frame, a short tap
 * that misses the obstacle layers but hits terrain becomes a CombatManager.OnClickMap call.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
	public class CombatMap : ScreenElement
	{
		public static CombatMap Instance
		{
			get;
			private set;
		}
		
		public GameObject[] ResourcePointPos
		{
			get
			{
				return resPointPos;
			}
		}
		
		public SpawnArea[] SpawnAreas
		{
			get
			{
				return spawnAreas;
			}
		}

		[Header("Manual Setup")]
		[SerializeField]
		private SpawnArea[] spawnAreas;

		[SerializeField]
		private Transform[] castlePoints;

		[Header("Optional Manual Setup")]
		[SerializeField]
		private GameObject[] resPointPos;

		[SerializeField]
		private List<TowerSpawnPoint> towerSpawnPointPos;

		public Terrain mapTerrain;
		public float terrainAverageHeight = 0;
		public Vector3 mapMargin = new Vector3(0, 0, 0);
		
		[SerializeField]
		private GameObject spawnArear;
	
		public int MaxTeamCount = 2;
		public MeshFilter mapMeshFilter;

		private void Awake()
		{
			// Each Awake overwrites Instance, so with several maps loaded the last one awakened is
			// the one returned.
			Instance = this;
			if (spawnAreas == null)
			{
				Debug.LogWarning(this.name + " is missing component reference");
			}
		}

		/// <summary>
		/// Returns the first non-null area whose TeamId matches, or null when none does; null slots
		/// in the array are skipped.
		/// </summary>
		public SpawnArea GetSpawnAreaByTeamId(int teamId)
		{
			foreach (SpawnArea sp in spawnAreas)
			{
				if (sp == null) continue;
				if (sp.TeamId == teamId) return sp;
			}

			return null;
		}

		public Transform[] GetSpawnPointsByTeamId(int teamId)
		{
			foreach (SpawnArea sp in spawnAreas)
			{
				if (sp == null) continue;
				if (sp.TeamId == teamId) return sp.SpawnPoints;
			}

			return null;
		}

		/// <summary>
		/// teamId is used directly as the array index, so entry N of castlePoints must belong to
		/// team N.
		/// </summary>
		public Transform GetCastlePoint(int teamId)
		{
			return castlePoints[teamId];
		}

		public List<TowerSpawnPoint> GetTowerSpawnPoints()
		{
			return towerSpawnPointPos;
		}

		#region Path
		private List<Path> paths = new List<Path>();

		/// <summary>
		/// Child Path components are collected before any new path is created and parented, so the
		/// new ones are not picked up twice; reparenting keeps their world position.
		/// </summary>
		public void SetupPaths(List<PathAtrribute> pathsData)
		{
			paths = new List<Path> (GetComponentsInChildren<Path> ());

			for(int i=0 ; i<pathsData.Count; ++i)
			{
				Path newPath = Path.CreatePath (pathsData[i]);
				newPath.transform.SetParent (transform, true);
				paths.Add(newPath);
			}
		}

		public Path GetPath(int pathId)
		{
			return paths.Find (p => p.ID == pathId);
		}
		#endregion

		public bool EnableSpawnArear
		{
			get{
				if (spawnArear == null) return false;
				return spawnArear.gameObject.activeSelf;
			}
			set
			{
				if (spawnArear == null) return;
				// For local team 2 the marker is mirrored across x = 0 when it sits at negative x,
				// e.g. x = -15 becomes 15; after one flip x is no longer negative, so later sets
				// do not flip it back.
				if (CombatManager.Instance.LocalTeam.TeamId == 2)
				{
					if (spawnArear.transform.position.x < 0)
					{
						Vector3 pos = spawnArear.transform.position;
						pos.x = -pos.x;
						spawnArear.transform.position = pos;
					}
				}
				spawnArear.gameObject.SetActive(value);
			}
		}

		public Bounds SpawnBounds
		{
			get{ 
				return new Bounds(spawnArear.transform.position, spawnArear.transform.localScale);			
			}
		}

		void Update()
		{
			PlayerInputListener ();
		}

		void PlayerInputListener()
		{			
			if(Common.UnitySingleton<Common.CrossPlatformInput>.Instance.IsTouchEnd())
			{
				// A release that travelled more than 10 counts as a drag, not a tap, and is
				// ignored.
				if (Common.UnitySingleton<Common.CrossPlatformInput>.Instance.TouchReleaseDistance > 10)
					return;

				// A hit on the obstacle layers blocks the click; only when that ray finds nothing
				// is terrain tested, and INVALID_VECTOR3 marks a miss on either.
				Vector3 hitWorldPos = Common.UnitySingleton<Common.CrossPlatformInput>.Instance.GetTouchPosition (LayerConst.Masks.Obstacles);
				if (hitWorldPos != CombatConst.INVALID_VECTOR3)
					return;

				hitWorldPos = Common.UnitySingleton<Common.CrossPlatformInput>.Instance.GetTouchPosition (LayerConst.Masks.Terrain);
				if (hitWorldPos == CombatConst.INVALID_VECTOR3)
					return;
				
				CombatManager.Instance.OnClickMap (hitWorldPos);
			}
		}
	}

}
