//
// A Lab toy (LaboManager.m_toys): it appears once the gift of its level has been picked and unpacked.
//
[System.Serializable]
public class Toy
{
	/// <summary>
	/// Compared with the level whose gift was picked and unpacked.
	/// </summary>
	public Levels m_unlockingLevel;
	public Toy_POI m_toyPOI;
}
