/*
 * Holds the game settings in one object that survives scene loads and that other scripts find by
 * its tag. The first copy loads the settings from Options.ini as JSON, or writes defaults when the
 * file is absent. It then enforces a minimum window size and puts the chosen pack's textures on 13
 * materials. The options screen edits the settings, then calls ReloadTextures and WriteSettings.
 * GameJoltClass is a plain serializable record of three strings.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class GameJoltClass
{
    public string type;
    public string key;
    public string value;
}

[Serializable]
public class SettingsClass
{
    public Int32 frames_per_second;
    public Int32 block_limit;
    public Int32 physics_quality;
    public Single music_volume;
    public Single sfx_volume;
    public Boolean show_frames_per_second;
    public Boolean show_block_counter;
    public Int32 mouse_sensitivity;
    public Boolean show_vignette;
    public Boolean show_motion_blur;
    public Boolean show_AA;
    public Boolean show_AO;
    public String texture_pack;
    public Boolean experimental_physics;
}

public class SettingsTransfer : MonoBehaviour
{
    public Int32 terrainSelected;
    public SettingsClass settings;
    public Texture2D[] defaultTextures;
    /// <summary>
    /// Must hold at least 13 materials, because ReloadTextures sets indexes 0 to 12.
    /// </summary>
    public Material[] materials;
    /// <summary>
    /// Either the defaultTextures array itself or a new 13-slot array loaded from a pack.
    /// </summary>
    public Texture2D[] textures;

    void Start()
    {

        // A later copy finds the first one and destroys itself, so the settings already loaded are
        // kept.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(transform.gameObject);
            settings = new SettingsClass();

            // The defaults are written at once, so the next start reads them from the file.
            if (!File.Exists(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini"))
            {
                settings.frames_per_second = 30;
                settings.block_limit = 9999;
                settings.physics_quality = 3;
                settings.music_volume = -25;
                settings.sfx_volume = 5;
                settings.show_frames_per_second = false;
                settings.show_block_counter = false;
                settings.mouse_sensitivity = 10;
                settings.show_vignette = true;
                settings.show_motion_blur = false;
                settings.show_AA = false;
                settings.show_AO = true;
                settings.texture_pack = "Default";
                settings.experimental_physics = false;
                WriteSettings();
            }
            else
            {
                String json = File.ReadAllText(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini");
                // JsonUtility gives any field missing from the file its type's default value.
                settings = JsonUtility.FromJson<SettingsClass>(json);
            }

            if (Screen.width < 1024 || Screen.height < 628)
            {
                // A window smaller than 1024*628 in either dimension is reset to exactly that
                // size, windowed.
                Screen.SetResolution(1024, 628, false);
            }

            ReloadTextures();
        }
    }

    public void WriteSettings()
    {
        String json = JsonUtility.ToJson(settings);
        // Splitting at the commas before each field name and re-adding them, except on the last
        // piece, puts one field on each line; a comma inside a value stays on its line.
        String[] sections = Regex.Split(json, ",(?=\"\\w+\":)");
        for (Int32 i = 0; i < sections.Length - 1; i++)
        {
            sections[i] += ",";
        }
        // Replaces the whole file, one field per line.
        File.WriteAllLines(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "Options.ini", sections);
    }

    public void ReloadTextures()
    {
        // A pack whose folder is gone falls back to the built-in textures.
        if (settings.texture_pack.Equals("Default") || !Directory.Exists(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "TexturePacks/" + settings.texture_pack))
        {
            textures = defaultTextures;
        }
        else
        {
            // Takes up to 13 PNG files sorted by name, ignoring case: "a.png", "B.png", "c.png"
            // load in that order. Extra files are skipped, and with fewer files the later slots
            // stay null.
            textures = new Texture2D[13];
            Int32 index = 0;
            DirectoryInfo dir = new DirectoryInfo(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "TexturePacks/" + settings.texture_pack);
            FileInfo[] info = dir.GetFiles("*.png");
            Array.Sort(info, (a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            foreach (FileInfo f in info)
            {
                if (index >= textures.Length)
                {
                    break;
                }
                // LoadImage replaces the 0*0 placeholder with the image's own size.
                textures[index] = new Texture2D(0, 0);
                textures[index].LoadImage(File.ReadAllBytes(Application.dataPath.Substring(0, Application.dataPath.Length - 17) + "TexturePacks/" + settings.texture_pack + "/" + Path.GetFileName("" + f)));
                index++;
            }
        }
        // Material i gets texture i, for a fixed 13 slots that match the 13-slot pack array.
        for (Int32 i = 0; i < 13; i++)
        {
            materials[i].SetTexture("_MainTex", textures[i]);
        }
        Debug.Log("New texture pack load successful");
    }
}
