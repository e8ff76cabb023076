using UnityEngine;
using System.Collections.Generic;

//
// Runs on the main thread the calls that the network threads (Socket.IO callbacks) hand over:
// Call queues them from any thread, the Update of a MainThreadDelegate component (beside OnlineManager) runs them.
//
public class MainThreadDelegate : MonoBehaviour
{
	public delegate void Func();

	private static readonly Queue<Func> s_calls = new Queue<Func>();

	public static void Call(Func _func)
	{
		lock (s_calls)
		{
			s_calls.Enqueue(_func);
		}
	}

	void Update()
	{
		Func[] calls;
		lock (s_calls)
		{
			calls = s_calls.ToArray();
			s_calls.Clear();
		}

		for (int i = 0; i < calls.Length; i++)
		{
			calls[i]();
		}
	}
}
