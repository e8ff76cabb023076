// Stand-in for UnityEngine.LODGroup: holds its enabled state; nothing is drawn, so there is no level to switch.
namespace UnityEngine
{
	public sealed class LODGroup : Component
	{
		private bool mb_enabled = true;

		private LODGroup()
		{
		}

		public bool enabled
		{
			get { return mb_enabled; }
			set { mb_enabled = value; }
		}

		// Forcing a level (-1: back to distance) changes nothing that can be seen here.
		public void ForceLOD(int _index)
		{
		}
	}
}
