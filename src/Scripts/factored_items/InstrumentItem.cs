/*
 * Asset pairing an instrument id with its card prefab; OrganicOrgan creates one card per asset and
 * sends NotAnInstrument when its game ends.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Instrument", menuName = "Utils/Instrument")]
public class InstrumentItem : ScriptableObject
{
	public enum InstrumentId
	{
		BoiteAMeuhBwaa = 1,
		BoiteAMeuhMeuh = 2,
		BoiteAMeuhturtle = 3,
		BoiteAMeuhCroaa = 4,
		Toucan = 5,
		PiggyBank = 6,
		Cat = 7,
		Dwarf = 8,
		Accordeon = 9,
		Castor = 10,
		Chick = 11,
		TurtleYellow = 12,
		PiggyDark = 13,
		ToucanFlashy = 14,
		chickBlack = 15,
		NotAnInstrument = 16
	}

	public GameObject m_InstrumentCard;

	public InstrumentId m_InstrumentId;
}
