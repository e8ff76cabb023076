// The scenes by build index (the order of the build settings); the names are the scene names.
public enum BuildScene
{
	/// <summary>
	/// The order must match the build settings, since the value is the build index. Boot is 0.
	/// </summary>
	Boot,
	Legal,
	MainMenu,
	transitionMap,
	Office,
	Labo,
	Surgery,
	Stadium,
	Mall,
	Cave
}
