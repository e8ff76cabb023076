/*
 * Holds the saved state as nested serializable classes: one LevelInfo per level, one ToolInfo per
 * tool, flags and sequence positions, and TrackingData totals. The constructor sizes both arrays
 * from their enums and fills every slot, so no entry starts null. The Obtained count methods then
 * read those arrays, counting the slots whose flag is set.
 */
using System;

// What SaveData writes to disk (BinaryFormatter): progress per level and tool, sequences, tracking figures.
[Serializable]
public class PlayerData
{
	[Serializable]
	public class LevelInfo
	{
		public bool m_unlocked;
		public bool m_codePicked;
		public bool m_codeDecrypted;
		public bool m_giftPicked;
		public bool m_giftUnpacked;
	}

	[Serializable]
	public class ToolInfo
	{
		public bool m_unlocked;
	}

	[Serializable]
	public class TrackingData
	{
		public int m_sessionNumber;
		public float m_totalPlayTime;
		public float m_totalPlierPlayTime;
		public float m_totalPlungerPlayTime;
		public float m_totalChameleonPlayTime;
		public float m_totalTeleporterPlayTime;
		public float m_totalShrinkerPlayTime;
	}

	// one per Levels value but Count
	public LevelInfo[] m_levelInfos;
	// one per InventoryTools value from ToolRemote to ToolShrinker
	public ToolInfo[] m_toolInfos;

	public bool mb_legalAccepted;
	public bool mb_worldSaved;
	public bool mb_NewMapIsUnlocked;
	public Levels mb_NewMapUnlocked;
	public bool m_PEZUnlocked;
	public int m_musiqueSheetId;

	public laboSequence m_currentSequenceID;
	public bool m_currentSequencePlayed;
	public officeSequence m_currentOfficeSequenceID;
	public bool m_powerIsRestored;

	public TrackingData m_trackingData;

	public PlayerData()
	{
		// Indexed by a level's enum value, so the array length is Levels.Count.
		m_levelInfos = new LevelInfo[(int)Levels.Count];
		for (int i = 0; i < m_levelInfos.Length; i++)
		{
			m_levelInfos[i] = new LevelInfo();
		}

		// Every slot gets its own ToolInfo, so the count loops can read m_unlocked with no null
		// check.
		m_toolInfos = new ToolInfo[(int)InventoryTools.T_default];
		for (int i = 0; i < m_toolInfos.Length; i++)
		{
			m_toolInfos[i] = new ToolInfo();
		}

		// Count indexes no level, so it marks that no new map has been unlocked.
		mb_NewMapUnlocked = Levels.Count;
		m_trackingData = new TrackingData();
	}

	/// <summary>
	/// Counts levels whose code was picked: codes picked in levels 0 and 2 give 2.
	/// </summary>
	public int ObtainedCodeCount()
	{
		int count = 0;
		for (int i = 0; i < m_levelInfos.Length; i++)
		{
			if (m_levelInfos[i].m_codePicked)
			{
				count++;
			}
		}
		return count;
	}

	public int ObtainedToolsCount()
	{
		int count = 0;
		for (int i = 0; i < m_toolInfos.Length; i++)
		{
			if (m_toolInfos[i].m_unlocked)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts picked gifts, whether or not they were unpacked.
	/// </summary>
	public int ObtainedGiftsCount()
	{
		int count = 0;
		for (int i = 0; i < m_levelInfos.Length; i++)
		{
			if (m_levelInfos[i].m_giftPicked)
			{
				count++;
			}
		}
		return count;
	}
}
