// Mood of the Stadium crowd (CrowdManager); Ola states switch the wave on and off
public enum CrowdState
{
	None,
	Normal,
	Jubilation,
	Dead,
	OlaOn,
	OlaOff,
	Happy,
	MakeFun
}
