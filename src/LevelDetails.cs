/*
 * World is a serializable set of level prefab lists, one per LevelType, together with the scene
 * and bundle names used to load them. LevelDetails keeps the list of worlds as a singleton and
 * maps a world, type and index to a prefab, and a blob back to its world and index. Blob lookups
 * match either by reference or by GameObject name, so a scene clone named like its prefab resolves
 * to the prefab's world and index. Failed lookups are logged, and some fall back to world 0 or
 * index 0.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class World
{
	public bool isAssetBundle;
	public string name = "WORLD X";
	public string sceneString = "scene_world_0";
	public string bundleString = "level2";
	public int currentVersion = 1;

	public List<LevelBlob> demoLevels = new List<LevelBlob> ();
	public List<LevelBlob> mainLevels = new List<LevelBlob> ();
	public List<LevelBlob> sniperLevels = new List<LevelBlob> ();
	public List<LevelBlob> rifleLevels = new List<LevelBlob> ();
	public List<LevelBlob> bossLevels = new List<LevelBlob> ();
	public List<LevelBlob> specialLevels = new List<LevelBlob> ();
	public List<LevelBlob> tutorialLevels = new List<LevelBlob>();

	/// <summary>
	/// Builds a new list in the order main, rifle, sniper, so its indices differ from those of the
	/// per-type lists.
	/// </summary>
	public List<LevelBlob> ArrayForMainTypes ()
	{
		List<LevelBlob> tmpList = new List<LevelBlob> ();
		tmpList.AddRange (mainLevels);
		tmpList.AddRange (rifleLevels);
		tmpList.AddRange (sniperLevels);
		return tmpList;
	}

	/// <summary>
	/// Returns the world's live list, so a caller that edits it changes the world, and types with
	/// no list, such as reserved4, return null.
	/// </summary>
	public List<LevelBlob> ArrayForType (LevelType inType)
	{
		if (inType == LevelType.demo)
		{
			return demoLevels;
		}
		if (inType == LevelType.main)
		{
			return mainLevels;
		}
		if (inType == LevelType.sniper)
		{
			return sniperLevels;
		}
		if (inType == LevelType.rifle)
		{
			return rifleLevels;
		}
		if (inType == LevelType.boss)
		{
			return bossLevels;
		}
		if (inType == LevelType.special)
		{
			return specialLevels;
		}
		if (inType == LevelType.tutorial)
		{
			return tutorialLevels;
		}

		return null;
	}

	public List<LevelBlob> allLevelsInThisWorld
	{
		get
		{
			List<LevelBlob> tmpList = new List<LevelBlob> ();

			// Walks every enum value below count in order and skips types with no list, so a blob
			// listed under two types appears twice.
			for (int ii=0;ii< (int)LevelType.count;ii++)
			{
				List<LevelBlob> levelsForThisType = ArrayForType ((LevelType) ii);
				if (levelsForThisType != null)
				{
					tmpList.AddRange (levelsForThisType);
				}
				
			}

			return tmpList;
		}
	}

}

public class LevelDetails : MonoBehaviour
{
	public static LevelDetails Instance;
	[TextArea]
	public string dummy = "0 = mansion\n 1 = blah\n 2 = blah \n\n\n\n";

	public List<World> worlds = new List<World> ();

	public int maxWorlds
	{
		get {
			return worlds.Count;
		}
	}

	public void Awake () {
		// The first LevelDetails to wake becomes Instance, and any later one deactivates its own
		// GameObject.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	public World WorldAtIndex (int inWorld)
	{
		// Logs and returns null for an index outside the worlds list.
		if (inWorld < 0 || inWorld >= worlds.Count)
		{
			Debug.LogError ("Couldn't get WORLD at index ");
			return null;
		}
		return worlds [inWorld];
	}

	/// <summary>
	/// Each failed check logs the world, type and index and returns null: a missing world, a type
	/// with no list, an empty list and an index out of range. LevelTestFail exercises the first,
	/// second and fourth of these.
	/// </summary>
	public LevelBlob GetLevelPrefab (int inWorld, LevelType inType, int inIndex)
	{
		World tmpWorld = WorldAtIndex (inWorld);
		if (tmpWorld == null)
		{
			Debug.LogError ("Couldn't get WORLD at index for " + inWorld + "/" + inType + "/" + inIndex);
			return null;
		}
		List<LevelBlob> levelsForType = tmpWorld.ArrayForType (inType);
		if (levelsForType == null)
		{
			Debug.LogError ("Couldn't get TYPE list for " + inWorld + "/" + inType + "/" + inIndex);
			return null;
		}

		if (levelsForType.Count == 0)
		{
			Debug.LogError ("Got TYPE list but it is empty " + inWorld + "/" + inType + "/" + inIndex);
			return null;
		}
		if (inIndex < 0 || inIndex >= levelsForType.Count)
		{
			Debug.LogError ("There is no level with this INDEX " + inWorld + "/" + inType + "/" + inIndex);
			return null;
		}
	
		return tmpWorld.ArrayForType (inType)[inIndex];

	}
	public List<LevelBlob> AllLevelsInAllWorlds
	{
		get
		{
			List<LevelBlob> tmpList = new List<LevelBlob> ();
			for (int ii=0;ii<worlds.Count;ii++ )
			{
				List<LevelBlob> tmpBlobs = WorldAtIndex(ii).allLevelsInThisWorld;
				tmpList.AddRange(tmpBlobs);
			}

			return tmpList;
		}
	}

	/// <summary>
	/// Editor menu command that needs at least two worlds in the list.
	/// </summary>
	[ContextMenu("Switch levels 0 and 1")]
	public void SwitchLevels ()
	{ 
		World tmpWorld = worlds [0];
		worlds [0] = worlds [1];
		worlds [1] = tmpWorld;
	}

	[ContextMenu("Test GetLevel() failures")]
	public void LevelTestFail () {
		Debug.Log (" A = " + GetLevelPrefab (700, LevelType.main, 0));
		Debug.Log ( " B = " + GetLevelPrefab (0, LevelType.reserved4, 0));
		Debug.Log ( " C = " + GetLevelPrefab (0, LevelType.main, 64000));
	}

	public int WorldIndexFromPrefabOrInstance (LevelBlob inBlob)
	{
		World tmpWorld = WorldFromPrefabOrInstance (inBlob);
		int index = worlds.IndexOf (tmpWorld);
		if (index == -1)
		{
			Debug.Log ("returning world index -1... ");
		}
		return index;
	}

	/// <summary>
	/// Returns the first world whose levels contain the blob by reference or by name. If no world
	/// matches, it logs and falls back to world 0, which throws when the worlds list is empty.
	/// </summary>
	public World WorldFromPrefabOrInstance (LevelBlob inBlob)
	{
		int overrideIndex = -1;
		for (int ii = 0; ii < Instance.worlds.Count; ii++)
		{
			
			World tmpWorld = Instance.worlds [ii];
			List<LevelBlob> tmpLevelArray = tmpWorld.allLevelsInThisWorld;
			for (int jj = 0; jj < tmpLevelArray.Count; jj++)
			{
				if (tmpLevelArray [jj] == inBlob || tmpLevelArray [jj].name == inBlob.name)
				{
					if (overrideIndex > -1)
					{
						Debug.LogError ("WorldFromPrefabOrInstance: This world has probably been included multiple times " + inBlob + " current world=" + tmpWorld + "(index =" + ii + "/" + jj + ")");
					}
					overrideIndex = ii;
					return worlds [overrideIndex];
				}
			}
		}
		if (overrideIndex == -1)
		{
			Debug.LogError ("WorldFromprefabOrInstance: Level Blob " + inBlob + " could not be found in any defined world! (BREAKING FOR PAUSE)");
			overrideIndex = 0;
		}

		return worlds [overrideIndex];
	}

	/// <summary>
	/// The overloads chain together: blob to world index, world index to World, then World to the
	/// blob's index within that type's list.
	/// </summary>
	public int GetLevelIndexFromInstanceOrPrefab (LevelBlob inBlob, LevelType inType)
	{
		int worldIndex = WorldIndexFromPrefabOrInstance (inBlob);
		return GetLevelIndexFromInstanceOrPrefab (worldIndex, inBlob, inType);
	}

	public int GetLevelIndexFromInstanceOrPrefab (int WorldIndex, LevelBlob inBlob, LevelType inType)
	{
		
		World tmpWorld = worlds [WorldIndex];
		return GetLevelIndexFromInstanceOrPrefab (tmpWorld, inBlob, inType);
	}

	/// <summary>
	/// Returns the first index in the type's list that matches by reference or by name; with no
	/// match it logs and returns 0, the same value as a real first level.
	/// </summary>
	public int GetLevelIndexFromInstanceOrPrefab (World world, LevelBlob inBlob, LevelType inType)
	{

		int overrideIndex = -1;

		List<LevelBlob> tmpLevelArray = world.ArrayForType (inType);
		for (int ii = 0; ii < tmpLevelArray.Count; ii++)
		{
			if (tmpLevelArray[ii] == inBlob || tmpLevelArray[ii].name == inBlob.name)
			{
				if (overrideIndex != -1)
				{
					Debug.LogError ("LevelIndexFromPrefab: Level Blob " + inBlob.name + " appears to be defined more than one time on world " + world + " index = " + worlds.IndexOf (world));
				}
				overrideIndex = ii;
				return ii;
			}
		}
		if (overrideIndex == -1)
		{
			Debug.Log ("LevelIndexFromprefab: Couldn't find level blob " + inBlob.name + " listed for world " + world + " (index=" + worlds.IndexOf (world) + ")");
			overrideIndex = 0;
		}
		return overrideIndex;
	}


}
