/*
 * Holds one profile's player settings (controls, audio, graphics and tutorial progress) and moves
 * them to and from a binary stream. Save copies each setting into the OptionsData snapshot held in
 * `data` and serializes it. Load deserializes a snapshot and copies it back. Both methods also
 * read or write MainGame.Get.SelectedProfile, so a profile must be selected before either is
 * called. SetValues copies settings between two Options objects without touching their snapshots.
 */
using UnityEngine;
using System.IO;
[System.Serializable]
public class Options 
{
	public bool m_invert = false;
	public int tutorialprogress = 0;
	public float m_sensetivity = 0.5f;

	public float a_musicvolume = 0.5f;
	public float a_sfxvolume = 0.5f;
	public float a_voicevolume = 0.5f;
	public float a_videovolume = 1f;
	public bool a_subtitles = true;

	public float g_brightness = 1f;
	public float g_fov = 75f;
	public int g_textQuality = 2;
	public int g_shadowQuality = 2;
	public int g_texturefiltering = 2;
	public int g_reflectionQuality = 2;
	public int g_antialising = 2;
	public bool g_ssao = true;
	public bool g_fxaa = true;
	public bool g_lightshafts = true;
	public bool g_ambientobscurance = true;
	/// <summary>
	/// Index into Screen.resolutions, as GetCurrentResolution assigns it, rather than a pixel size.
	/// </summary>
	public int g_resolution = 4;
	public bool g_fullscreen = true;

	public int e_bloodlimit = 1;

	public GraphicQuality g_quality = GraphicQuality.High;


	/// <summary>
	/// Buffer that is reused: Save overwrites its fields before serializing it, and Load replaces
	/// it with whatever the stream held.
	/// </summary>
	public OptionsData data = new OptionsData();

	/// <summary>
	/// Copies every setting field by field but leaves `data` alone, so the two objects never end up
	/// sharing one snapshot.
	/// </summary>
	public void SetValues(Options oldoptions)
	{
		m_invert = oldoptions.m_invert;
		m_sensetivity = oldoptions.m_sensetivity;

		a_musicvolume = oldoptions.a_musicvolume;
		a_sfxvolume = oldoptions.a_sfxvolume;
		a_voicevolume = oldoptions.a_voicevolume;
		a_videovolume = oldoptions.a_videovolume;
		a_subtitles = oldoptions.a_subtitles;

		g_brightness = oldoptions.g_brightness;
		g_fov = oldoptions.g_fov;
		g_textQuality = oldoptions.g_textQuality;
		g_shadowQuality = oldoptions.g_shadowQuality;
		g_texturefiltering = oldoptions.g_texturefiltering;
		g_reflectionQuality = oldoptions.g_reflectionQuality;
		g_antialising = oldoptions.g_antialising;
		g_ssao = oldoptions.g_ssao;
		g_fxaa = oldoptions.g_fxaa;
		g_lightshafts = oldoptions.g_lightshafts;
		g_ambientobscurance = oldoptions.g_ambientobscurance;
		g_resolution = oldoptions.g_resolution;
		tutorialprogress = oldoptions.tutorialprogress;
		e_bloodlimit = oldoptions.e_bloodlimit;

		g_quality = oldoptions.g_quality;
		g_fullscreen = oldoptions.g_fullscreen;

	}

	/// <summary>
	/// Logs each supported resolution, then stores the index of the first one equal to
	/// Screen.currentResolution. If none is equal, the loop ends without a break and g_resolution
	/// keeps its previous value.
	/// </summary>
	public void GetCurrentResolution()
	{
		Resolution[] resolutions = Screen.resolutions;
		foreach (Resolution res in resolutions) {
			Debug.Log(res.width+"x"+res.height);
		}
		for (int i = 0; i < Screen.resolutions.Length; i++) {
			if(Screen.currentResolution.Equals(Screen.resolutions[i]))
			{
				Debug.Log("Current resolution found:" +
				          Screen.resolutions[i].width +"x"+ Screen.resolutions[i].height);
				g_resolution = i;
				break;
			}
		}
	}

	/// <summary>
	/// The stream position moves past one serialized OptionsData object, and Load expects exactly
	/// that object type back.
	/// </summary>
	public void Save(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter, Stream stream)
	{
		//Save sensetivity and invert		
		data.m_sensetivity = m_sensetivity;
		data.m_invert = m_invert;
		//Save audio data
		data.a_musicvolume = a_musicvolume;
		data.a_sfxvolume = a_sfxvolume;
		data.a_voicevolume = a_voicevolume;
		data.a_videovolume = a_videovolume;
		data.a_subtitles = a_subtitles;
		//Save graphic data
		data.g_brightness = g_brightness;
		data.g_fov = g_fov;
		data.g_textQuality = g_textQuality;
		data.g_shadowQuality = g_shadowQuality;
		data.g_texturefiltering = g_texturefiltering;
		data.g_reflectionQuality = g_reflectionQuality;
		data.g_antialising = g_antialising;
		data.g_ssao = g_ssao;
		data.g_fxaa = g_fxaa;
		data.g_lightshafts = g_lightshafts;
		data.g_ambientobscurance = g_ambientobscurance;
		data.e_bloodlimit = 1;
		data.g_quality = g_quality;
		data.g_resolution = g_resolution;
		// The profile name, tutorial progress and last-save value come from the selected profile,
		// not from this instance, so they are only right when this object belongs to that profile.
		data.name = MainGame.Get.SelectedProfile.name;
		data.g_fullscreen = g_fullscreen;
		data.tutorialprogress = MainGame.Get.SelectedProfile.options.tutorialprogress;
		data.LastSave = MainGame.Get.SelectedProfile.data.LastSave;

		// The snapshot is serialized only after all fields are set, so the stream holds the
		// complete current state.
		formatter.Serialize(stream, data);
		Debug.Log("Saved: Quality:"+g_quality + "| Name:" + data.name);
	}

	public void Load(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter, Stream stream)
	{
		data = (OptionsData)formatter.Deserialize(stream);
		// A snapshot named "NULL" leaves every setting unchanged, but `data` has already been
		// replaced with that snapshot.
		if (data.name != "NULL") {
			//Load sensetivity and invert		
			m_sensetivity = data.m_sensetivity;
			m_invert = data.m_invert;
			//Load audio data
			a_musicvolume = data.a_musicvolume;
			a_sfxvolume = data.a_sfxvolume;
			a_voicevolume = data.a_voicevolume;
			a_videovolume = data.a_videovolume;
			a_subtitles = data.a_subtitles;
			//Load graphic data
			g_brightness = data.g_brightness;
			g_fov = data.g_fov;
			g_textQuality = data.g_textQuality;
			g_shadowQuality = data.g_shadowQuality;
			g_texturefiltering = data.g_texturefiltering;
			g_reflectionQuality = data.g_reflectionQuality;
			g_antialising = data.g_antialising;
			g_ssao = data.g_ssao;
			g_fxaa = data.g_fxaa;
			g_lightshafts = data.g_lightshafts;
			g_ambientobscurance = data.g_ambientobscurance;
			e_bloodlimit = 1;
			g_quality = data.g_quality;
			g_resolution = data.g_resolution;
			g_fullscreen = data.g_fullscreen;
			// Tutorial progress and last save go to the selected profile rather than to this
			// instance's own tutorialprogress field.
			MainGame.Get.SelectedProfile.options.tutorialprogress = data.tutorialprogress;			
			MainGame.Get.SelectedProfile.data.LastSave = data.LastSave;
			Debug.Log("Loaded: Quality:"+g_quality + "| Name:" + data.name);
		}
	}

}
