using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scenes in a game folder of its own.</summary>
public abstract class GameTest : IDisposable {
	protected readonly string folder = Directory.CreateTempSubdirectory("sandbox").FullName;

	protected GameTest() {
		Directory.CreateDirectory(Path.Combine(folder, "TexturePacks"));
		Directory.SetCurrentDirectory(folder);
	}

	/// <summary>Starts the game with these lines as its input; returns what it printed.</summary>
	protected static string Run(params string[] lines) {
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
		Console.SetOut(printed);
		try {
			Game.Run();
		} finally {
			Console.SetIn(input);
			Console.SetOut(output);
		}
		return printed.ToString();
	}

	/// <summary>The scene's first component of this type.</summary>
	protected static T Find<T>() where T : UnityEngine.Object {
		return (T)UnityEngine.Object.FindObjectsOfType(typeof(T))[0];
	}

	/// <summary>The placed blocks' children, which hold their renderer, collider and bodies.</summary>
	protected static GameObject[] Models() => Engine.objects.Where(g => g.name.EndsWith("_prefab(Clone)")).Select(g => g.transform.GetChild(0).gameObject).ToArray();

	/// <summary>Each placed block as "position shape material turn".</summary>
	protected static List<string> Blocks() => Models().Select(g => g.transform.position + " " + g.transform.parent.gameObject.name + " " + g.GetComponent<MeshRenderer>().sharedMaterial.name + " " + g.transform.eulerAngles.y).ToList();

	public void Dispose() {
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(folder, true);
	}
}
