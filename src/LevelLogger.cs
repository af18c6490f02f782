/*
 * Tracks per-level gameplay counters and play time in a LevelLoggerData and presents them as a
 * scored end-of-level panel. Each Log method adjusts a level counter and, when MainGame.Get
 * exists, a profile-wide total. After a scene loads, Sun-tagged lights follow the quality setting
 * and ResetStatistics either keeps or replaces the data, depending on the level index. Update adds
 * frame time while logTime is set. DrawStatistics draws the rows and computes the score and title;
 * on its first call after a load it adds the level time to the profile total and stops the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class LevelLogger : MonoBehaviour {
	
	/// <summary>
	/// Current level's counters; replaced by LoadData, or by ResetStatistics when a level with a
	/// different index loads.
	/// </summary>
	LevelLoggerData data = new LevelLoggerData();
	/// <summary>
	/// Cleared after the level time has been added to the profile, so DrawStatistics adds it only
	/// once per load; ResetStatistics sets it again.
	/// </summary>
	bool logTime = true;
	
	public List<string> statisticStrings = new List<string>();
	
	/// <summary>
	/// If the given data's curLevel differs from the next level that loads, ResetStatistics
	/// discards it.
	/// </summary>
	public void LoadData(LevelLoggerData d ) {
		data = d;
	}
	
	public LevelLoggerData SaveData() {
		return data;
	}
	
	/// <summary>
	/// Runs after a scene loads: it sets the lights first, then resets the statistics.
	/// </summary>
	void OnLevelWasLoaded(int i) {
		
		// Low quality switches every Sun-tagged light off; any other quality switches them on.
		if(MainGame.Get.SelectedProfile.options.g_quality == GraphicQuality.Low ) {
			
			GameObject[] targets =  GameObject.FindGameObjectsWithTag("Sun");
			foreach (GameObject t in targets)
				t.light.enabled = false;						
		} else {
			
			GameObject[] targets =  GameObject.FindGameObjectsWithTag("Sun");
			foreach (GameObject t in targets)
				t.light.enabled = true;				
			
		}
		
		ResetStatistics();		
	}
	
	
	
	void Update() {
		
		if(logTime)
			data.timeInSeconds += Time.deltaTime;
	}
	
	
	//************* LOGGING

	public void LogDeath() {
		
		// The profile total is touched only when MainGame.Get exists; the enemy scan below still
		// runs without it.
		data.deaths++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalDeaths++;
		
		bool logged = true;
		EnemyScript[] enemies= FindObjectsOfType(typeof(EnemyScript)) as EnemyScript[];
		foreach(EnemyScript e in enemies) {
			if(e.isAlive()){
				logged = false;
				Debug.Log(e.name + " is still alive");
			}
			
		}
		Debug.Log("Logged Death");
		
		// Achievements fire only once no EnemyScript reports alive; the name checks are lowercased
		// substring tests, so any level name containing "end" qualifies.
		if(logged) {
			Debug.Log("Everyone Dead");
			if(Application.loadedLevelName.ToLower().Contains("end")) {
				
				Achievements.Get.SetAchievement("ACH_KILLDEVS");
			}
			
			if(Application.loadedLevelName.ToLower().Contains("chapter02_level01")) {
				Achievements.Get.SetAchievement("ACH_KILLLUDLOW");
			}
			
			Achievements.Get.SetStat("ACH_KILLS",1,Application.loadedLevelName.GetHashCode());
		}
	}
	
	public void LogSuspect() {
		data.timesSuspected++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalTimesSuspected++;
	}
	
	public void LogPanic() {
		data.timesPaniced++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalTimesPaniced++;
	}
	
	
	public void LogMadness() {
		data.timesMadness++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalTimesMadness++;
	}
	
	public void LogBusted() {
		data.timesBusted++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalTimesBusted++;
	}
	
	public void LogLifeline() {
		data.lifelinesUsed++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalLifelinesUsed++;
	}
	
	public void LogSymbolTurned() {
		data.symbolsTurned++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalSymbolsTurned++;
	}
	
	public void LogItemCombine() {
		data.itemsCombined++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalItemsCombined++;
	}
	
	public void LogItemSplit() {
		data.itemsCombined--;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalItemsCombined++;
	}
	
	public void LogLevelUp() {
		data.levelUps++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalLevelUps++;
	}
	
	public void LogSecret() {
		data.secrets++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalSecrets++;
	}
	
	public void LogBonusKill() {
		data.bonusKills++;
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalBonusKills++;
	}
	
	/// <summary>
	/// Adds the whole level time each call, so repeated calls would count it again.
	/// </summary>
	public void Logtime() {
		if(MainGame.Get)
			MainGame.Get.SelectedProfile.data.totalTimeInSeconds += data.timeInSeconds;
	}
	
	
	
	//***************
	public void DrawOneStatistic(string name, float value, bool dark) {
		// The "Box" style is copied so that setting the dark background does not alter the shared
		// skin style; "F0" shows the value rounded to a whole number.
		GUIStyle statisticBox = new GUIStyle(MainGame.Get.InventorySkin.GetStyle("Box"));
		if(dark)
			statisticBox.normal.background = HUD.Get.Black;
		
		// The half-white tint applies only while the box begins; it is restored before the labels
		// draw.
		GUI.color = Color.white*0.5f;
		GUILayout.BeginHorizontal (statisticBox);
		GUI.color = Color.white;
		
		GUILayout.Label(name);
		GUILayout.FlexibleSpace();
		GUILayout.Label(value.ToString("F0"));
		GUILayout.EndHorizontal ();
	}
	
	public void DrawOneStatistic(string name, string value, bool dark) {
		GUIStyle statisticBox = new GUIStyle(MainGame.Get.InventorySkin.GetStyle("Box"));
		if(dark)
			statisticBox.normal.background = HUD.Get.Black;
		
		GUI.color = Color.white*0.5f;
		GUILayout.BeginHorizontal (statisticBox);
		GUI.color = Color.white;
		
		GUILayout.Label(name);
		GUILayout.FlexibleSpace();
		GUILayout.Label(value);
		GUILayout.EndHorizontal ();
	}
	
	public void DrawStatistics() {		
		
		// Example: 3 deaths give +30, 120 seconds give -30, and 0 lifelines give (10-0)*10 = +100;
		// using more than 10 lifelines makes that term negative.
		float score = 0.0f;
		
		DrawOneStatistic("TOTAL BODYCOUNT:", data.deaths, true);
		score+= data.deaths*10;
		
		DrawOneStatistic("TIMES BUSTED:", data.timesBusted, false);
		score-= data.timesBusted*5;
		
		DrawOneStatistic("TIMES SUSPECTED:", data.timesSuspected, true);
		score-= data.timesSuspected*1;
		
		DrawOneStatistic("TIMES PANIC:", data.timesPaniced, false);
		score-= data.timesPaniced*5;
				
		DrawOneStatistic("TIMES MADNESS:", data.timesMadness, true);
		score+= data.timesMadness*30;
		
		DrawOneStatistic("TIME:", FormatTime(data.timeInSeconds), false);
		score-= data.timeInSeconds*0.25f;
		
		DrawOneStatistic("LIFELINES USED:", data.lifelinesUsed, true);
		score+= (10-data.lifelinesUsed)*10;
		
		DrawOneStatistic("ITEMS COMBINED:", data.itemsCombined, false);
		score+= data.itemsCombined*1;
		
		DrawOneStatistic("DISGRACED SYMBOLS:", data.symbolsTurned, true);
		score+= data.symbolsTurned*1;
		
		DrawOneStatistic("LEVEL UP'S:", data.levelUps, false);
		score+= data.levelUps*10;
		
		DrawOneStatistic("SECRETS:", data.secrets, true);
		score+= data.secrets*100;
		
		DrawOneStatistic("BONUS KILLS", data.bonusKills, false);
		score+= data.bonusKills*100;
				
		GUILayout.Space(10.0f);
		DrawOneStatistic("TOTAL SCORE", score, true);
		
		
		
		// The score is truncated toward zero and rewritten on every draw.
		data.score = (int)score;
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("TITLE: ");
		GUIStyle titleStyle = new GUIStyle();
		titleStyle.normal.textColor = Color.red;
		titleStyle.fontSize = 30;
		
		GUILayout.Label(GetTitle((int)score).ToUpper(), titleStyle);
		
		GUILayout.EndHorizontal();
		
		// Only the first draw after a level load adds time and stops the timer.
		if(logTime) {
			Logtime();
			StopTimer();
		}
	}
	
	/// <summary>
	/// Thresholds are tested in ascending order, e.g. 450 fails &lt;300 and passes &lt;500, giving
	/// SATANACHIA; negative scores give SUBORDINATE and 800 or more gives SATAN.
	/// </summary>
	string GetTitle(int score) {
		if(score<100)
			return "SUBORDINATE";
		if(score<200)
			return "SARGATANAS";
		if(score<300)
			return "AGALIAREPT";
		if(score<500)
			return "SATANACHIA";
		if(score<600)
			return "LUCIFUGE ROFOCALE";
		if(score<700)
			return "ASTAROTH";
		if(score<800)
			return "BEELZEBUB";
		
		return "SATAN";
	}
	
	void ResetStatistics() {
		
		// Reloading the same level index keeps its counts; the timer resumes either way.
		if(Application.loadedLevel!=data.curLevel)
			data = new LevelLoggerData();
		
		
		data.curLevel = Application.loadedLevel;
		logTime = true;
		
	}
	
	/// <summary>
	/// Rounds to whole seconds, e.g. 3725.4 becomes 3725 s, then 62 min 5 s, then 1 h 2 min, giving
	/// "1:02:05"; 125 gives "0:02:05" and 42 gives "0:00:42"; hours are not zero-padded.
	/// </summary>
	public static string FormatTime(float time) {
		
		string s = string.Empty;
		int seconds = 0;
		int minutes = 0;
		int hours = 0;
		seconds = (int)Mathf.Round(time);
		
		if(seconds>=60) {
			
			minutes = seconds/60;
			seconds = seconds%60;
			
			if(minutes>=60) {
				hours = minutes/60;
				minutes = minutes%60;
				s += string.Empty + hours;
			} else {
				s += "0";
			}
			
			if(minutes<10)
				s += ":0" + minutes;
			else
				s += ":" + minutes;
			
		} else {
			if(minutes<60)
				s += "0";
			s += ":00";
		}
		
		if(seconds<10)
			s += ":0" + seconds;
		else
			s += ":" + seconds;
		
		
		return s;
	}
	
	void StopTimer() {
		
		logTime = false;
	}
}
