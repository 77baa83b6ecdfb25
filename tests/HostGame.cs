using System;
using System.IO;

/// <summary>
/// Starts the game the way the host does (host/Program.cs): a fresh engine, a persistent-data folder of
/// the test's own, the scenes and prefabs of host/Objects.tsv, the loader scene, then frames until the
/// screen settles. Drive it with Program.Run("touch PlayGameButton") and the other commands, or with
/// Program.TouchElement, TouchAt, Drag, TypeText, PressKey, Frames and Settle; read it with
/// Program.ShownElements and Program.Describe.
/// </summary>
public static class HostGame
{
	/// <summary>A start with a new folder; or, given the folder of an earlier start, a second start that reads it.</summary>
	public static string Start(string folder = null)
	{
		if (folder == null) folder = Path.Combine(Path.GetTempPath(), "vd_tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		Program.output = TextWriter.Null;
		Program.Start();
		Program.Settle();
		return folder;
	}
}
