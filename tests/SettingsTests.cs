/*
 * Checks the options scene against Options.ini and the game it feeds: texture packs picked in the
 * dropdown and loaded from PNG files into the block materials, the values and tabs shown, the
 * resolution and quality steppers, what Apply stores, and the mixer volumes set at game start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class SettingsTests : GameTest {
	// A PNG's signature and the size of its header, which is all that the stand-in reads.
	static void Png(string path, int size) {
		byte[] png = new byte[24];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
		// By the PNG header layout these bytes are the low bytes of the big-endian width and
		// height, so size must stay below 256.
		png[19] = png[23] = (byte)size;
		File.WriteAllBytes(path, png);
	}

	static Texture[] BlockTextures(int pack) {
		// Picks the pack by its dropdown index, applies, and starts game_scene so the materials
		// take the pack's textures; each material's _MainTex is then read back.
		Run("", "MainMenu.goOptions", "OptionsMenu.texturePacks=" + pack + " OptionsMenu.applySettings", "OptionsMenu.goMainMenu", "MainMenu.goPlay", "");
		return Find<Instantiation>().materialToSpawnArray.Select(m => m.GetTexture("_MainTex")).ToArray();
	}

	[Fact]
	public void AppliedPackLoadsItsPngsInNameOrderAndDefaultGivesBackTheBuiltIns() {
		Directory.CreateDirectory("TexturePacks/Stone");
		// Fourteen files are written from n down to a, sized 20 to 33; loading by name fills the
		// thirteen materials with a to m, widths 20 to 32, and n is left out.
		for (int i = 13; i >= 0; i--) {
			Png("TexturePacks/Stone/" + (char)('a' + i) + ".png", 20 + i);
		}
		Assert.Equal(Enumerable.Range(20, 13), BlockTextures(1).Select(t => t.width));
		Directory.Delete("TexturePacks/Stone", true);
		// With the stored pack's folder gone, a game start gives back the built-in textures.
		Run("", "MainMenu.goPlay", "");
		Assert.Equal("default_3", Find<Instantiation>().materialToSpawnArray[3].GetTexture("_MainTex").name);
		Assert.Equal("default_3", BlockTextures(0)[3].name);
	}

	[Fact]
	public void PackWithFewerFilesLeavesTheOtherMaterialsEmpty() {
		Directory.CreateDirectory("TexturePacks/Few");
		Png("TexturePacks/Few/a.png", 8);
		Texture[] textures = BlockTextures(1);
		Assert.Equal(8, textures[0].height);
		// One file fills material 0, and every other material has no texture.
		Assert.All(textures.Skip(1), Assert.Null);
	}

	[Fact]
	public void OptionsShowTheStoredSettingsAndSwitchTabs() {
		Directory.CreateDirectory("TexturePacks/Stone");
		Directory.CreateDirectory("TexturePacks/Wood");
		File.WriteAllText("Options.ini", "{\"frames_per_second\":50,\"music_volume\":-7,\"show_AA\":true,\"texture_pack\":\"Wood\"}");
		Run("", "MainMenu.goOptions", "OptionsMenu.onSound");
		OptionsMenu options = Find<OptionsMenu>();
		Assert.Equal("50", options.fpsLimit.text);
		Assert.Equal(-7, options.musicVolume.value);
		Assert.True(options.showAA.isOn);
		Assert.Equal(new[] { "Default", "Stone", "Wood" }, options.texturePacks.options.Select(o => o.text).OrderBy(t => t));
		Assert.Equal("Wood", options.texturePacks.captionText.text);
		// onSound shows only the third of the four tabs.
		Assert.Equal(new[] { false, false, true, false }, new[] { options.gen, options.vid, options.sou, options.con }.Select(c => c.enabled));
	}

	[Fact]
	public void ResolutionAndQualityStopAtTheirEndsAndAWideScreenIsFound() {
		string[] steps = Enumerable.Repeat("OptionsMenu.incResolution OptionsMenu.incQuality", 8).ToArray();
		Run(new[] { "", "MainMenu.goOptions" }.Concat(steps).Concat(new[] { "OptionsMenu.toggleFullscreen OptionsMenu.applySettings", "OptionsMenu.goMainMenu", "MainMenu.goOptions" }).ToArray());
		// Eight steps up stop at the largest resolution and quality, and reopening options after
		// applying shows them again.
		Assert.Equal("1920*1080", Find<OptionsMenu>().resolutionText.text);
		Assert.Equal("Ultra", Find<OptionsMenu>().qualityText.text);
		Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));

		Run(new[] { "", "MainMenu.goOptions" }.Concat(steps.Select(s => s.Replace("inc", "dec"))).ToArray());
		// Eight steps down stop at the smallest.
		Assert.Equal("1024*628", Find<OptionsMenu>().resolutionText.text);
		Assert.Equal("Lowest", Find<OptionsMenu>().qualityText.text);
	}

	[Fact]
	public void ApplyStoresEverySettingWithAnFpsFloorAndGoesBack() {
		Run("", "MainMenu.goOptions", "OptionsMenu.fpsLimit=5 OptionsMenu.blockLimit=300 OptionsMenu.showFPS=true OptionsMenu.sfxVolume=-3 OptionsMenu.incResolution OptionsMenu.incQuality OptionsMenu.applySettings", "OptionsMenu.goMainMenu");
		Assert.Equal("menu_scene", Engine.scene);
		Assert.Equal((1152, 864, 1), (Screen.width, Screen.height, QualitySettings.GetQualityLevel()));
		SettingsClass stored = JsonUtility.FromJson<SettingsClass>(File.ReadAllText("Options.ini"));
		// The frame rate of 5 is stored as the floor of 10; one step up gives 1152*864 and quality
		// level 1.
		Assert.Equal((10, 300, true, -3f), (stored.frames_per_second, stored.block_limit, stored.show_frames_per_second, stored.sfx_volume));
	}

	[Fact]
	public void GameStartPutsTheStoredVolumesIntoTheMixer() {
		File.WriteAllText("Options.ini", "{\"music_volume\":-12,\"sfx_volume\":4,\"texture_pack\":\"Default\"}");
		Run("", "MainMenu.goPlay", "");
		AudioMixer mixer = Find<Audio>().masterMixer;
		// Both stored volumes reach the mixer unchanged, the positive 4 included.
		Assert.True(mixer.GetFloat("musicVol", out float music) && mixer.GetFloat("sfxVol", out float sfx) && music == -12 && sfx == 4);
	}
}
