// Stand-in for UnityEngine.NavMesh: the walkable surface is taken to be everywhere, so SamplePosition answers the point
// itself and CalculatePath a straight path.
namespace UnityEngine
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 _sourcePosition, out NavMeshHit _hit, float _maxDistance, int _areaMask)
		{
			_hit = new NavMeshHit();
			_hit.m_position = _sourcePosition;
			_hit.m_normal = Vector3.up;
			_hit.m_distance = 0f;
			_hit.m_mask = 1;
			_hit.mb_hit = true;
			return true;
		}

		public static bool CalculatePath(Vector3 _sourcePosition, Vector3 _targetPosition, int _areaMask, NavMeshPath _path)
		{
			_path.m_corners = new Vector3[] { _sourcePosition, _targetPosition };
			_path.m_status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
