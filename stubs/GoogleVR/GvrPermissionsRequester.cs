// Stand-in for Google VR 1.x GvrPermissionsRequester (Android run-time permissions through the Daydream app).
// The user here answers yes: RequestPermissions grants every permission asked for and calls back at once with
// Granted = true for each; IsPermissionGranted answers whether it was granted since the program started.
using System;
using System.Collections.Generic;

public class GvrPermissionsRequester
{
	public class PermissionStatus
	{
		public PermissionStatus(string _name, bool _granted)
		{
			Name = _name;
			Granted = _granted;
		}

		public string Name { get; private set; }
		public bool Granted { get; private set; }
	}

	static GvrPermissionsRequester m_instance;

	HashSet<string> m_granted = new HashSet<string>();

	public static GvrPermissionsRequester Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new GvrPermissionsRequester();
			}
			return m_instance;
		}
	}

	public bool IsPermissionGranted(string _permission)
	{
		return m_granted.Contains(_permission);
	}

	// Android asks for a rationale once the user has refused a permission; nobody refuses here.
	public bool ShouldShowRational(string _permission)
	{
		return false;
	}

	public void RequestPermissions(string[] _permissions, Action<PermissionStatus[]> _callback)
	{
		PermissionStatus[] results = new PermissionStatus[_permissions.Length];
		for (int i = 0; i < _permissions.Length; ++i)
		{
			m_granted.Add(_permissions[i]);
			results[i] = new PermissionStatus(_permissions[i], true);
		}
		if (_callback != null)
		{
			_callback(results);
		}
	}
}
