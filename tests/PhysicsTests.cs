/*
 * Builds a row of eight blocks in game_scene, one per material, and checks what turning on physics
 * adds to each: mass, colliders and fixed joints whose break limits follow the material. It also
 * covers the experimental one-joint mode, throwing and slowing time, and maps saved to a file or
 * under a name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PhysicsTests : GameTest {
	// From game_scene's start: one block in each of the first eight materials along x, each turned 90
	// degrees further, the last of shape 2 and unturned; then the lines given.
	static void Build(params string[] lines) {
		List<string> all = new List<string> { "", "MainMenu.goPlay", "Mouse_Y=-3" };
		for (int i = 0; i < 8; i++) {
			// Each pass sets the turn or the shape, places a block with a press and release of
			// Mouse1, then scrolls to the next material and moves the camera one cell along x.
			all.AddRange(new[] { i == 7 ? "2" : "R", "Mouse1", "", "Mouse_ScrollWheel=-1 Horizontal=3.3333334" });
		}
		Run(all.Concat(lines).ToArray());
	}

	[Fact]
	public void PhysicsButtonMakesBodiesWithMassAndJointsPerMaterial() {
		Build("GameMenu.enablePhysics", "");
		float[] mass = { 10, 10, 2, 12, 3, 1, 2, 1 };
		float[] force = { 2500, 1500, 500, 4000, 200, 100, 300, float.PositiveInfinity };
		GameObject[] blocks = Models();
		Assert.Equal(8, blocks.Length);
		for (int i = 0; i < 8; i++) {
			Assert.Equal(mass[i], blocks[i].GetComponent<Rigidbody>().mass);
			FixedJoint[] joints = blocks[i].GetComponents<FixedJoint>();
			Assert.All(joints, j => Assert.Equal((force[i], force[i]), (j.breakForce, j.breakTorque)));
			// Each block has one joint to the world plus one to each neighbour in the row, so the
			// two ends have 2 and block 3, for example, has 3.
			Assert.Equal(i == 0 || i == 7 ? 2 : 3, joints.Length);
			Assert.Single(joints, j => j.connectedBody == null);
			Assert.Contains(joints, j => j.connectedBody == blocks[i == 0 ? 1 : i - 1].GetComponent<Rigidbody>());
		}
		// Shape 2 gets a convex mesh collider instead of a box, as block 7 shows beside block 6.
		Assert.True(blocks[7].GetComponent<MeshCollider>().convex);
		Assert.Null(blocks[7].GetComponent<BoxCollider>());
		Assert.NotNull(blocks[6].GetComponent<BoxCollider>());
		Assert.False(Find<Instantiation>().Marker.GetComponentInChildren<Renderer>().enabled);
		Assert.True(Find<Instantiation>().isPhysx);
	}

	[Fact]
	public void ExperimentalPhysicsPinsEachBlockWithOneJoint() {
		// A first start writes the default options file, so the Replace below finds a false
		// setting to switch.
		Run("");
		File.WriteAllText("Options.ini", File.ReadAllText("Options.ini").Replace("\"experimental_physics\":false", "\"experimental_physics\":true"));
		Build("GameMenu.enablePhysics", "");
		Assert.All(Models(), b => Assert.Null(Assert.Single(b.GetComponents<FixedJoint>()).connectedBody));
		Assert.Equal(2, Physics.defaultSolverIterations);
	}

	[Fact]
	public void InPhysicsModeClicksThrowAndFEasesTimeIntoSlowMotionAndBack() {
		Build("GameMenu.enablePhysics", "", "Mouse1", "Mouse0", "F");
		Assert.Equal(8, Models().Length);
		Rigidbody ball = GameObject.FindGameObjectWithTag("ball").GetComponent<Rigidbody>();
		Rigidbody bomb = Engine.objects.Single(g => g.name == "bomb(Clone)").GetComponent<Rigidbody>();
		Vector3 forward = Find<Camera>().transform.forward;
		// Comparing the two-decimal strings that Vector3 prints keeps float noise in the scaled
		// direction out of the check.
		Assert.Equal((forward * 2000).ToString(), ball.velocity.ToString());
		Assert.Equal((forward * 500).ToString(), bomb.velocity.ToString());
		Assert.Equal(0.96f, Time.timeScale, 4);
		Assert.Equal(0.03333f * 0.96f, Time.fixedDeltaTime, 5);
		Run(new[] { "", "MainMenu.goPlay", "GameMenu.enablePhysics", "", "F", "", "", "", "F", "" });
		Assert.Equal(0.8661f, Time.timeScale, 4);
	}

	[Fact]
	public void MapFileSavesAndLoadsBackOnItsTerrain() {
		Build("Instantiation.saveMap:map.txt");
		List<string> built = Blocks();
		string[] file = File.ReadAllLines("map.txt");
		// The first entry holds the terrain and the second the block count, so the eight blocks
		// fill entries 2 to 9 and file[9] is the shape-2 block.
		Assert.Equal(new[] { "0", "8", "0 0 0 0 90 0 0", "1 1 0 0 180 1 0" }, file.Take(4));
		Assert.Equal("7 7 0 0 0 7 1", file[9]);
		Build("Instantiation.clearMap");
		Assert.Empty(Models());

		// Changing only the first entry to 1 makes loading pick the second terrain, as localCopy
		// and the active flags show.
		File.WriteAllLines("map.txt", file.Skip(1).Prepend("1"));
		Build("Instantiation.loadMap:map.txt", "");
		Assert.Equal(built, Blocks());
		Assert.Equal(1, Find<CreateTerrain>().localCopy);
		Assert.Equal(new[] { false, true }, Find<CreateTerrain>().terrains.Select(t => t.activeSelf));

		// In physics mode the save writes no file, and clearing the map leaves physics mode with
		// time back at normal speed.
		Build("GameMenu.enablePhysics", "", "Instantiation.saveMap:physics.txt", "Instantiation.clearMap");
		Assert.False(File.Exists("physics.txt"));
		Assert.False(Find<Instantiation>().isPhysx);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void GameJoltMapSavesUnderItsNameAndLoadsBack() {
		Build("Instantiation.saveGJMap:castle", "Instantiation.clearMap", "Instantiation.loadGJMap:castle");
		Assert.Equal(8, Models().Length);
		Assert.Equal("(7, 0, 0) shape_2_prefab(Clone) block_7_material 0", Blocks()[7]);
	}
}
