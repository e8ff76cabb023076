using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a fresh engine, an empty save and a folder of its own for persistentDataPath.
public static class TestGame
{
	[ModuleInitializer]
	internal static void Init()
	{
		// Each process gets its own folder, so saves never mix between test runs.
		string dir = Path.Combine(Path.GetTempPath(), "rabbids-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
	}

	public static void Reset()
	{
		Scenes.ResetEngine();
		SaveData.DeleteSave();
		// A fixed seed makes the same random choices on every run.
		UnityEngine.Random.InitState(1);
	}
}
