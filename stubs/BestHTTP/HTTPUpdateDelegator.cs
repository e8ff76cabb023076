// Stand-in for BestHTTP's BestHTTP.HTTPUpdateDelegator: the hidden, scene-surviving MonoBehaviour that delivers the
// SocketManagers' events on the Unity main thread, in its Update. Created with the first SocketManager. When it is
// destroyed (an engine reset destroys everything; BestHTTP does the same on quit) it closes every SocketManager.
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;

namespace BestHTTP
{
	internal sealed class HTTPUpdateDelegator : MonoBehaviour
	{
		private static HTTPUpdateDelegator s_instance;

		private readonly List<SocketManager> m_managers = new List<SocketManager>();

		public static void Register(SocketManager _manager)
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("HTTP Update Delegator");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<HTTPUpdateDelegator>();
			}
			s_instance.m_managers.Add(_manager);
		}

		private void Update()
		{
			SocketManager[] managers = m_managers.ToArray();
			for (int i = 0; i < managers.Length; i++)
			{
				managers[i].DeliverEvents();
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < m_managers.Count; i++)
			{
				m_managers[i].Close();
			}
			m_managers.Clear();
		}
	}
}
