/*
 * Plays game_scene from the menu with scripted frames of keys, axes and mouse buttons, and checks
 * camera motion and turning, the overlay drawn, filling and clearing boxes of cells, undo, picking
 * shape, material and turn, and pausing. Play prepends the opening lines; row places three blocks
 * along x.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class PlayTests : GameTest {
	// Starts game_scene with the camera at (0, 3, -6) looking 30 degrees down at cell (0, 0, 0).
	static string Play(params string[] lines) {
		return Run(new[] { "", "MainMenu.goPlay", "Mouse_Y=-3" }.Concat(lines).ToArray());
	}

	// Holding Mouse1 at cell 0 and letting go with the camera moved to cell 2 fills cells 0 to 2.
	static readonly string[] row = { "Mouse1", "Mouse1 Horizontal=7", "" };

	static Transform Camera() => Find<Camera>().transform;

	[Fact]
	public void AxesMoveTheCameraInViewSpaceAtTheChosenSpeed() {
		Run("", "MainMenu.goPlay", "Mouse_X=9", "LeftShift Vertical=1", "Horizontal=1", "LeftControl E", "Q");
		// Vector3 prints two decimals, so small float errors in the camera's path don't break the
		// comparison.
		Assert.Equal("(1.2, 2.8, -6.3)", Camera().position.ToString());
	}

	[Fact]
	public void MouseTurnsTheCameraAtTheStoredSensitivityWithinEightyFiveDegrees() {
		File.WriteAllText("Options.ini", "{\"mouse_sensitivity\":5,\"texture_pack\":\"Default\"}");
		Run("", "MainMenu.goPlay", "Mouse_X=3 Mouse_Y=2");
		// At sensitivity 5, Mouse_X=3 turns right 15 degrees and Mouse_Y=2 pitches up 10, which
		// wraps to 350.
		Assert.Equal("(350, 15, 0)", Camera().eulerAngles.ToString());
		Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
		Run("", "MainMenu.goPlay", "Mouse_Y=40");
		// Mouse_Y=40 would pitch far past straight up; the pitch stops at -85 degrees, shown
		// wrapped as 275.
		Assert.Equal("(275, 0, 0)", Camera().eulerAngles.ToString());
	}

	[Fact]
	public void OverlayDrawsCounterFpsPickersAndAppliesTheSwitches() {
		File.WriteAllText("Options.ini", "{\"mouse_sensitivity\":10,\"frames_per_second\":45,\"block_limit\":50,\"show_frames_per_second\":true,\"show_block_counter\":true,\"show_AA\":true,\"texture_pack\":\"Default\"}");
		Play(row.Concat(new[] { "Mouse_ScrollWheel=-1 2" }).ToArray());
		// Three placed blocks against the stored limit of 50, and the frame rate shown is the
		// stored 45.
		Assert.Equal("label (10, 5, 250x20) \"Number of blocks: 3 / 50\"", GUI.drawn[0]);
		Assert.Equal("label (10, 20, 250x30) \"Frames per second: 45\"", GUI.drawn[1]);
		Assert.Equal(5, GUI.drawn.Count(d => d.Contains("_icon")));
		Assert.Equal(13, GUI.drawn.Count(d => d.Contains("default_")));
		Assert.Equal(new[] { "texture (27, 232, 48x48) selected_frame 48x48", "texture (198, 553, 48x48) selected_frame 48x48" }, GUI.drawn.Where(d => d.Contains("selected")));
		PostProcessingProfile profile = Find<PostProcessingBehaviour>().profile;
		// Only show_AA is set in the file, so antialiasing alone is on.
		Assert.Equal(new[] { true, false, false, false }, new[] { profile.antialiasing.enabled, profile.vignette.enabled, profile.motionBlur.enabled, profile.ambientOcclusion.enabled });
	}

	[Fact]
	public void RightDragFillsTheBoxWithTheChosenBlockAndTheMarkerMovesToTheSideCell() {
		Play(new[] { "2 Mouse_ScrollWheel=-1 R" }.Concat(row).Concat(new[] { "" }).ToArray());
		// The 2 key picks shape 2, one scroll down picks rock and R turns it 90; every cell of the
		// box gets all three.
		Assert.Equal(new[] { "(0, 0, 0) shape_2_prefab(Clone) rock_material 90", "(1, 0, 0) shape_2_prefab(Clone) rock_material 90", "(2, 0, 0) shape_2_prefab(Clone) rock_material 90" }, Blocks());
		Assert.True(Find<AudioSource>().isPlaying);
		// With the camera at z = -6, the marker sits beside the last filled cell on the camera's
		// side.
		Assert.Equal("(2, 0, -1)", Find<Instantiation>().Marker.transform.position.ToString());
	}

	[Fact]
	public void PlacingSkipsFilledCellsAndStopsAtTheLimitAndAtFiveHundredADrag() {
		// The row fills cells 0 to 2; the second box has 3 by 2 cells less the one already filled,
		// adding 5 for 8.
		Play(row.Concat(new[] { "Mouse1 Horizontal=-7", "Mouse1 Horizontal=-7", "" }).ToArray());
		// The second box, cells -2 to 0 by -1 to 0, holds one block already.
		Assert.Equal(8, Blocks().Count);
		Play("Mouse1", "Mouse1 LeftShift Horizontal=20 Mouse_Y=2.5", "");
		// The wide, tall drag spans more than 500 cells, and placing stops at 500.
		Assert.Equal(500, Find<Instantiation>().get_count);
		File.WriteAllText("Options.ini", "{\"mouse_sensitivity\":10,\"block_limit\":2,\"texture_pack\":\"Default\"}");
		Play(row);
		// With block_limit 2, the row's third cell stays empty.
		Assert.Equal(2, Blocks().Count);
	}

	[Fact]
	public void LeftDragRemovesTheBlocksInTheBox() {
		// After row the camera is at cell 2; dragging back one cell with Mouse0 removes cells 1
		// and 2, leaving the default brick block.
		Play(row.Concat(new[] { "Mouse0", "Mouse0 Horizontal=-4", "" }).ToArray());
		Assert.Equal(new[] { "(0, 0, 0) shape_1_prefab(Clone) brick_material 0" }, Blocks());
		// On the small terrain the box from cell 0 to cell 12 holds cells with nothing below them.
		File.WriteAllLines("edge.txt", new[] { "1", "2", "0 0 0 0 0 0 0", "1 12 0 0 0 0 0" });
		Play("Instantiation.loadMap:edge.txt", "Mouse0", "Mouse0 Horizontal=40", "");
		Assert.Empty(Blocks());
	}

	[Fact]
	public void UndoTakesBackDeletionsAndPlacementsStepByStep() {
		Play(new[] { "R Mouse_ScrollWheel=-1" }.Concat(row).Concat(new[] { "Mouse0", "Mouse0 Horizontal=-4", "", "Z" }).ToArray());
		// Z brings back the two deleted rock blocks, so all three stand again.
		Assert.Equal(new[] { "(0, 0, 0) shape_1_prefab(Clone) rock_material 90", "(1, 0, 0) shape_1_prefab(Clone) rock_material 90", "(2, 0, 0) shape_1_prefab(Clone) rock_material 90" }, Blocks());
		Play(row.Concat(new[] { "Z", "", "Z" }).ToArray());
		Assert.Empty(Blocks());
	}

	[Fact]
	public void UndoGoesBackFifteenSteps() {
		List<string> lines = new List<string>();
		for (int i = 0; i < 16; i++) {
			lines.AddRange(new[] { "Mouse1", "" });
		}
		for (int i = 0; i < 16; i++) {
			lines.AddRange(new[] { "Z", "" });
		}
		Play(lines.ToArray());
		// Sixteen single placements but only fifteen undo, so one block stays.
		Assert.Single(Blocks());
	}

	[Fact]
	public void KeysPickTheShapeScrollPicksTheMaterialWithinBoundsAndRTurns() {
		Play("R", "3", "R", "Mouse_ScrollWheel=1");
		Instantiation build = Find<Instantiation>();
		// Pressing 3 selects index 2 and sets the turn back to 0, so only the later R counts;
		// scrolling up at material 0 stays at 0.
		Assert.Equal((2, 0, 90f), (build.objectToSpawnSelected, build.materialToSpawnSelected, build.Marker.transform.eulerAngles.y));
		Assert.Equal("shape_3_mesh", build.Marker.transform.GetChild(0).GetComponent<MeshFilter>().mesh.name);
		Play(Enumerable.Repeat("Mouse_ScrollWheel=-1", 14).ToArray());
		// Fourteen steps down stop at material 12.
		Assert.Equal(12, Find<Instantiation>().materialToSpawnSelected);
	}

	[Fact]
	public void EscapePausesBuildingLookingAndTheOverlayAndResumes() {
		Play("Escape", "Mouse1 Mouse_X=5", "");
		Assert.True(Find<GameMenu>().isPaused && Find<GameMenu>().menu.enabled);
		Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
		Assert.Equal(0, Camera().eulerAngles.y);
		Assert.Empty(GUI.drawn);
		Assert.Empty(Blocks());
		Play("Escape", "", "Escape", "Mouse_X=5");
		Assert.False(Find<GameMenu>().menu.enabled);
		// Once the second Escape resumes, Mouse_X=5 turns the camera 50 degrees, ten per unit.
		Assert.Equal(50, Camera().eulerAngles.y);
	}
}
