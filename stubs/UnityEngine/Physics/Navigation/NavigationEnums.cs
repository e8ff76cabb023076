// Stand-in for the navigation enums of UnityEngine (Unity 5.4 keeps them in namespace UnityEngine): NavMeshPathStatus,
// OffMeshLinkType, ObstacleAvoidanceType.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public enum OffMeshLinkType
	{
		LinkTypeManual = 0,
		LinkTypeDropDown = 1,
		LinkTypeJumpAcross = 2
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		MedQualityObstacleAvoidance = 2,
		GoodQualityObstacleAvoidance = 3,
		HighQualityObstacleAvoidance = 4
	}
}
