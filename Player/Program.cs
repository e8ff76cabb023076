using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

// The start: does Unity's part for the game. Resets the engine, loads the boot scene and runs the frame loop at 60 frames
// a second until the game quits (Application.Quit) or the frame count given is reached, printing the game's log.
// Controller input comes as lines on standard input: the name of an object to point the controller at (waits until
// that object is there and pointed at), "click" (the controller's button) and "back" (its app button).
//   dotnet run --project Player [-- [--frames N] [--fast]]
public static class Program
{
	public static int Main(string[] _args)
	{
		int maxFrames = -1;
		bool fast = false;
		for (int i = 0; i < _args.Length; i++)
		{
			if (_args[i] == "--frames" && i + 1 < _args.Length && int.TryParse(_args[i + 1], out maxFrames))
			{
				i++;
			}
			else if (_args[i] == "--fast")
			{
				fast = true;
			}
			else
			{
				Console.Error.WriteLine("usage: Player [--frames N] [--fast]");
				return 2;
			}
		}

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length > 0)
				{
					commands.Add(line.Trim());
				}
			}
		});
		// This is a background thread, so a reader blocked on standard input does not keep the
		// process alive after Main returns.
		reader.IsBackground = true;
		reader.Start();

		Scenes.ResetEngine();
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (_scene, _mode) => Debug.Log("[Player] scene " + _scene.name + " loaded");
		Scenes.StartGame();

		string current = null;
		int pointingFrames = 0;
		DateTime next = DateTime.UtcNow;
		// The loop stops when the game asks to quit. With --frames N it also stops once
		// Time.frameCount reaches N. A negative maxFrames means there is no frame limit.
		while (!Engine.quitRequested && (maxFrames < 0 || Time.frameCount < maxFrames))
		{
			// Commands are worked on one at a time. A new line is taken only after the current one
			// is done, so an aim command holds back the rest of the queue.
			if (current == null && commands.TryTake(out current))
			{
				Debug.Log("[Player] " + current);
				pointingFrames = 0;
			}
			if (current == "click")
			{
				PlayerInput.Click();
				current = null;
			}
			else if (current == "back")
			{
				PlayerInput.Back();
				current = null;
			}
			else if (current != null)
			{
				GameObject target = GameObject.Find(current);
				if (target != null && RaycastManager.Instance != null)
				{
					PlayerInput.Aim(target);
					if (PlayerInput.IsPointing(target))
					{
						Debug.Log("[Player] pointing at " + current);
						current = null;
					}
					else if (++pointingFrames > 120)
					{
						// Aiming gives up after 120 frames, which is two seconds at 60 frames a
						// second. Frames where the object or RaycastManager is missing don't
						// count, so such a target keeps waiting.
						Debug.Log("[Player] cannot point at " + current);
						current = null;
					}
				}
			}
			Engine.Step();
			if (!fast)
			{
				// Each deadline moves one fixed step from the last deadline, not from now. After a
				// slow frame, the loop skips sleeping until it is back on schedule.
				next = next.AddSeconds(Engine.k_defaultDeltaTime);
				TimeSpan wait = next - DateTime.UtcNow;
				if (wait > TimeSpan.Zero)
				{
					Thread.Sleep(wait);
				}
			}
		}
		Debug.Log(Engine.quitRequested ? "[Player] the game quit" : "[Player] " + Time.frameCount + " frames run");
		return 0;
	}
}
