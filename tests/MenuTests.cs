using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	[Fact]
	public void FirstStartWritesTheDefaultsAndLaterStartsReadThem() {
		Run("show");
		string[] lines = File.ReadAllLines("Options.ini");
		Assert.Equal(14, lines.Length);
		Assert.Equal("{\"frames_per_second\":30,", lines[0]);
		Assert.Contains("\"texture_pack\":\"Default\",", lines);
		File.WriteAllText("Options.ini", File.ReadAllText("Options.ini").Replace(":30,", ":45,"));

		Run("", "MainMenu.goOptions");
		Assert.Equal("45", Find<OptionsMenu>().fpsLimit.text);
	}

	[Fact]
	public void MenuButtonsLoadTheirScenesKeepingOneSettingsObject() {
		string printed = Run("", "MainMenu.goOptions show", "OptionsMenu.goMainMenu show", "show", "MainMenu.goPlay show");
		Assert.Contains("scene options_scene", printed);
		Assert.Contains("scene menu_scene", printed);
		Assert.Contains("scene game_scene", printed);
		Assert.Single(Object.FindObjectsOfType(typeof(SettingsTransfer)));

		Assert.Contains("scene credits_scene", Run("MainMenu.goCredits show"));
		Assert.DoesNotContain("scene", Run("MainMenu.Quit", "MainMenu.goPlay show"));
	}
}
