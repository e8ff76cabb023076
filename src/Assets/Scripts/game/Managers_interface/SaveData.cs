/*
 * Holds player progress in a static PlayerData, written to playerInfo.dat under persistentDataPath
 * with BinaryFormatter. The saveData property loads the file on first access and falls back to a
 * fresh PlayerData when the file is missing or unreadable. Most setters only mark the data dirty,
 * and OnSceneUnload writes it when dirty; UnlockEverything, ClearCollectedGifts and UnlockFlowSave
 * write immediately. Setters that skip SetDirty, such as MusiqueSheetSet, SetLevelLocked or
 * SetPowerRestored, persist only when some other change triggers a save.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveData
{
	public const int c_maxGift = 5;

	private static PlayerData s_saveData;
	private static bool s_isDirty;
	/// <summary>
	/// Loaded from the Resources asset "FlowSaves" the first time UnlockFlowSave runs.
	/// </summary>
	private static ScenesSaveDataObject s_flowSaves;
	private static string s_savePath = Application.persistentDataPath + "/playerInfo.dat";

	private static PlayerData saveData
	{
		get
		{
			// Load assigns s_saveData itself on success; on failure a new PlayerData is kept, so
			// Load is tried only while nothing is held.
			if (s_saveData == null && !Load())
				s_saveData = new PlayerData();
			return s_saveData;
		}
	}

	public static void ForceReloadSave()
	{
		s_saveData = null;
		// If Load fails, s_saveData stays null and the next access retries Load before creating
		// fresh data.
		Load();
	}

	public static void DeleteSave()
	{
		// File.Delete does not throw for a missing file; the next access then starts from a new
		// PlayerData.
		File.Delete(s_savePath);
		s_saveData = null;
		if (GVRHalfHand.Instance)
			GVRHalfHand.Instance.inventoryChange();
	}

	public static void UnlockFlowSave(string curMap)
	{
		if (string.IsNullOrEmpty(curMap))
			curMap = loadingManager.Instance.m_currentScene;

		if (!s_flowSaves)
			s_flowSaves = Resources.Load<ScenesSaveDataObject>("FlowSaves");

		// There is no break, so the last matching entry wins; with no match the current data is
		// saved unchanged and the scene still reloads.
		for (int i = 0; i < s_flowSaves.m_saves.Length; i++)
		{
			if (s_flowSaves.m_saves[i].m_sceneName == curMap)
			{
				s_saveData = s_flowSaves.m_saves[i].m_sceneSave;
				Debug.Log("Save for Flow in " + curMap + " unlocked ! Enjoy ;)");
			}
		}
		Save();
		loadingManager.Instance.ReloadScene();
	}

	private static bool ContainsTool(InventoryConfig _config, InventoryTools _tool)
	{
		for (int i = 0; i < _config.m_notAllowedInventory.Length; i++)
		{
			if (_config.m_notAllowedInventory[i].m_InventoryTool == _tool)
				return true;
		}
		return false;
	}

	public static void UnlockEverything()
	{
		// m_levelInfos must have at least Levels.Count entries.
		for (int level = 0; level < (int)Levels.Count; level++)
		{
			SetCodePicked((Levels)level);
			SetCodeDecrypted((Levels)level);
			SetGiftPicked((Levels)level);
			SetLevelUnlocked((Levels)level);
			// Gifts end up picked but not unpacked.
			saveData.m_levelInfos[level].m_giftUnpacked = false;
		}
		// Casts the values 0 to 4 to InventoryTools.
		for (int tool = 0; tool < 5; tool++)
		{
			UnlockTool((InventoryTools)tool);
		}
		SetWorldSaved();
		SetLaboSequence(laboSequence.finished);
		SetOfficeSequence(officeSequence.finished);
		saveData.m_PEZUnlocked = true;
		Save();
		if (GVRHalfHand.Instance)
			GVRHalfHand.Instance.inventoryChange();
	}

	public static void ClearCollectedGifts()
	{
		// Saves twice: once inside UnlockEverything and again after clearing the gift flags.
		UnlockEverything();
		for (int level = 0; level < (int)Levels.Count; level++)
		{
			saveData.m_levelInfos[level].m_giftPicked = false;
			saveData.m_levelInfos[level].m_giftUnpacked = false;
		}
		Save();
	}

	public static bool getLegalAccepted()
	{
		return saveData.mb_legalAccepted;
	}

	public static void setLegalAccepted()
	{
		SetDirty();
		saveData.mb_legalAccepted = true;
	}

	public static bool IsToolUnlocked(InventoryTools _tool)
	{
		return saveData.m_toolInfos[(int)_tool].m_unlocked;
	}

	public static void UnlockTool(InventoryTools _tool)
	{
		SetDirty();
		saveData.m_toolInfos[(int)_tool].m_unlocked = true;
	}

	public static bool IsCodePicked(Levels _level)
	{
		return saveData.m_levelInfos[(int)_level].m_codePicked;
	}

	public static void SetCodePicked(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_codePicked = true;
	}

	public static bool IsCodeDecrypted(Levels _level)
	{
		return saveData.m_levelInfos[(int)_level].m_codeDecrypted;
	}

	public static bool IsGiftUnpacked(Levels _level)
	{
		return saveData.m_levelInfos[(int)_level].m_giftUnpacked;
	}

	public static void SetCodeDecrypted(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_codeDecrypted = true;
	}

	public static void SetGiftUnpacked(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_giftUnpacked = true;
	}

	public static void ResetCodeDecrypted(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_codeDecrypted = false;
	}

	public static bool IsWorldSaved()
	{
		return saveData.mb_worldSaved;
	}

	public static int MusiqueSheetGet()
	{
		return saveData.m_musiqueSheetId;
	}

	public static void MusiqueSheetSet(int _val)
	{
		saveData.m_musiqueSheetId = _val;
	}

	public static void SetWorldSaved()
	{
		SetDirty();
		saveData.mb_worldSaved = true;
	}

	public static void SetNewMapUnlocked(bool _active)
	{
		saveData.mb_NewMapIsUnlocked = _active;
	}

	public static bool IsNewMapUnlocked()
	{
		return saveData.mb_NewMapIsUnlocked;
	}

	public static Levels GetNewMapUnlocked()
	{
		return saveData.mb_NewMapUnlocked;
	}

	public static bool IsGiftPicked(Levels _level)
	{
		return saveData.m_levelInfos[(int)_level].m_giftPicked;
	}

	//rewrites only the tracking data into the file saved on disk
	public static bool SaveTracking()
	{
		// Opening a missing file throws, and the outer catch returns false.
		try
		{
			PlayerData savedData;
			BinaryFormatter formatter = new BinaryFormatter();
			FileStream file = File.Open(s_savePath, FileMode.Open);
			try
			{
				savedData = (PlayerData)formatter.Deserialize(file);
			}
			catch
			{
				file.Close();
				return false;
			}
			file.Close();

			// Reads s_saveData directly; if no save data has been accessed yet, the resulting
			// exception reaches the outer catch and the method returns false.
			savedData.m_trackingData = s_saveData.m_trackingData;

			try
			{
				// File.Create truncates the existing file, so a serialization failure after this
				// leaves it incomplete.
				file = File.Create(s_savePath);
				try
				{
					formatter.Serialize(file, savedData);
				}
				catch (System.Exception serializeError)
				{
					Debug.Log("Error while trying to save : " + serializeError);
					file.Close();
					return false;
				}
				file.Close();
				return true;
			}
			catch (System.Exception createError)
			{
				Debug.Log("Error while trying to save : " + createError);
				return false;
			}
		}
		catch
		{
			return false;
		}
	}

	public static void SetGiftPicked(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_giftPicked = true;
	}

	public static bool IsLevelUnlocked(Levels _level)
	{
		return saveData.m_levelInfos[(int)_level].m_unlocked;
	}

	public static void SetLevelUnlocked(Levels _level)
	{
		SetDirty();
		saveData.m_levelInfos[(int)_level].m_unlocked = true;
		// Records the level as the latest new map; in UnlockEverything the last level in the loop
		// is the one kept.
		saveData.mb_NewMapIsUnlocked = true;
		saveData.mb_NewMapUnlocked = _level;
	}

	public static void SetLevelLocked(Levels _level)
	{
		saveData.m_levelInfos[(int)_level].m_unlocked = false;
	}

	public static void SetPezUnlocked()
	{
		SetDirty();
		saveData.m_PEZUnlocked = true;
		// GVRHalfHand.Instance is used without the null check done in DeleteSave.
		GVRHalfHand.Instance.ActivePez(true);
	}

	public static bool IsPEZUnlocked()
	{
		return saveData.m_PEZUnlocked;
	}

	public static int GetObtainedCodeCount()
	{
		return saveData.ObtainedCodeCount();
	}

	public static int GetObtainedToolsCount()
	{
		return saveData.ObtainedToolsCount();
	}

	public static int GetObtainedGiftsCount()
	{
		return saveData.ObtainedGiftsCount();
	}

	public static void OnSceneUnload(int _playedTime)
	{
		UpdatePlayTime(_playedTime);
		if (s_isDirty)
			Save();
	}

	public static void IncrementSessionNumber()
	{
		saveData.m_trackingData.m_sessionNumber++;
	}

	private static void UpdatePlayTime(int _playedTime)
	{
		// Play time is added only while a PlayerManager instance exists.
		if (PlayerManager.Instance != null)
			saveData.m_trackingData.m_totalPlayTime += _playedTime;
	}

	public static int GetSessionNumber()
	{
		return saveData.m_trackingData.m_sessionNumber;
	}

	public static float GetPlayTime()
	{
		return saveData.m_trackingData.m_totalPlayTime;
	}

	public static float GetToolPlaytime(InventoryTools _item)
	{
		switch (_item)
		{
			case InventoryTools.ToolRemote:
				return saveData.m_trackingData.m_totalPlierPlayTime;
			case InventoryTools.ToolSuckerGun:
				return saveData.m_trackingData.m_totalPlungerPlayTime;
			case InventoryTools.ToolChameleon:
				return saveData.m_trackingData.m_totalChameleonPlayTime;
			case InventoryTools.ToolTeleporter:
				return saveData.m_trackingData.m_totalTeleporterPlayTime;
			case InventoryTools.ToolShrinker:
				return saveData.m_trackingData.m_totalShrinkerPlayTime;
			default:
				return 0f;
		}
	}

	public static float UpdateToolPlaytime(InventoryTools _item, float _time)
	{
		// Replaces the stored total instead of adding to it, so callers pass the full time; other
		// tools are ignored and 0 is always returned.
		switch (_item)
		{
			case InventoryTools.ToolRemote:
				saveData.m_trackingData.m_totalPlierPlayTime = _time;
				break;
			case InventoryTools.ToolSuckerGun:
				saveData.m_trackingData.m_totalPlungerPlayTime = _time;
				break;
			case InventoryTools.ToolChameleon:
				saveData.m_trackingData.m_totalChameleonPlayTime = _time;
				break;
			case InventoryTools.ToolTeleporter:
				saveData.m_trackingData.m_totalTeleporterPlayTime = _time;
				break;
			case InventoryTools.ToolShrinker:
				saveData.m_trackingData.m_totalShrinkerPlayTime = _time;
				break;
		}
		return 0f;
	}

	public static laboSequence GetLaboSequence()
	{
		return saveData.m_currentSequenceID;
	}

	public static void SetLaboSequence(laboSequence _laboseq)
	{
		// Setting the current sequence again keeps its played flag; a new sequence resets it to
		// false.
		if (_laboseq == saveData.m_currentSequenceID)
			return;

		SetDirty();
		saveData.m_currentSequenceID = _laboseq;
		saveData.m_currentSequencePlayed = false;
	}

	public static bool GetCurLaboSequencePlayed()
	{
		return saveData.m_currentSequencePlayed;
	}

	public static void SetCurLaboSequencePlayed()
	{
		saveData.m_currentSequencePlayed = true;
	}

	public static void SetDirty()
	{
		s_isDirty = true;
	}

	public static officeSequence GetOfficeSequence()
	{
		return saveData.m_currentOfficeSequenceID;
	}

	public static void SetOfficeSequence(officeSequence _laboseq)
	{
		// Marks dirty and writes even when the value is unchanged.
		s_isDirty = true;
		saveData.m_currentOfficeSequenceID = _laboseq;
	}

	public static bool IsPowerRestored()
	{
		return saveData.m_powerIsRestored;
	}

	public static void SetPowerRestored(bool _restored)
	{
		saveData.m_powerIsRestored = _restored;
	}

	private static void Save()
	{
		BinaryFormatter formatter = new BinaryFormatter();
		try
		{
			FileStream file = File.Create(s_savePath);
			try
			{
				// Goes through saveData, so saving before any access loads the file or creates
				// fresh data first.
				formatter.Serialize(file, saveData);
			}
			catch (System.Exception serializeError)
			{
				Debug.Log("Error while trying to save : " + serializeError);
			}
			file.Close();
		}
		catch (System.Exception createError)
		{
			Debug.Log("Error while trying to save : " + createError);
		}
	}

	private static bool Load()
	{
		// Returns true only when the file exists and deserializes; errors opening the file are
		// swallowed, and a failed read leaves s_saveData unchanged.
		if (File.Exists(s_savePath))
		{
			BinaryFormatter formatter = new BinaryFormatter();
			try
			{
				FileStream file = File.Open(s_savePath, FileMode.Open);
				try
				{
					s_saveData = (PlayerData)formatter.Deserialize(file);
				}
				catch
				{
					file.Close();
					return false;
				}
				file.Close();
				return true;
			}
			catch
			{
			}
		}
		return false;
	}
}
