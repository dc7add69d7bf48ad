/*
 * Frees memory on Android low-memory warnings by destroying assets of the current episode in
 * stages. Awake subscribes to AndroidMemoryMonitor, so each warning reaches ReceivedMemoryWarning,
 * which calls UnloadAssets. UnloadAssets tries character data first, then scene bundles, then
 * scene backgrounds, and stops at the first stage that frees anything. Player and UIFlowModel are
 * set from outside, and the stages read them to decide what must stay loaded. A round that frees
 * nothing starts a cooldown for later warnings, and an analytics warning is sent once when nothing
 * more can be freed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Android;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.HiddenGame.Service
{
	public class MemoryManager : MonoBehaviour, IMemoryManager
	{

		/// <summary>
		/// Seconds that must pass after a failed unload round before another warning is handled.
		/// </summary>
		const int UNLOAD_ASSETS_COOLDOWN = 60;

		public Model.Player.Progress.Player Player
		{
			get;
			set;
		}

		public UIFlowModel UIFlowModel
		{
			get;
			set;
		}

		public Model.Player.GameState GameState
		{
			get;
			set;
		}

		/* sent warning only allowed once per startup */
		public bool HasSentWarning
		{ get; set; }
		
		/// <summary>
		/// Real time of the last round that freed nothing; successful rounds leave it unchanged, so
		/// only failures start the cooldown.
		/// </summary>
		float faileddUnloadingLastTime;

		void Awake()
		{
			// Starting at minus the cooldown lets the first warning through: at
			// realtimeSinceStartup 5, the gap 5 - (-60) = 65 is not below 60.
			faileddUnloadingLastTime = - UNLOAD_ASSETS_COOLDOWN;
		    
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidMemoryMonitor.Get().OnLowMemoryEvent += this.ReceivedMemoryWarning;
			}
		}

		void ReceivedMemoryWarning(string message)
		{
			// Example: a failed round at 100 s blocks warnings until 160 s.
			if (Time.realtimeSinceStartup - faileddUnloadingLastTime < UNLOAD_ASSETS_COOLDOWN)
				return;

			AlsanorDebug.Trace(message);

			// UnloadAssets also returns false when there is no player or episode, and that starts
			// the cooldown too.
			if (!UnloadAssets())
			{
				faileddUnloadingLastTime = Time.realtimeSinceStartup;
			}
		}

		bool UnloadAssets()
		{
			bool didUnloadSomething = false;
			if (Player != null && Player.CurrentEpisode != null)
			{
				didUnloadSomething = TryUnloadingCharacterDatas();

				if (!didUnloadSomething)
				{
					didUnloadSomething = TryUnloadingHOSceneBundles();
				}

				if (!didUnloadSomething)
				{
					didUnloadSomething = TryUnloadingHOSceneBackgrounds();
				}

				// Reached only when all three stages freed nothing; HasSentWarning limits the
				// report to once per run.
				if (!didUnloadSomething && !HasSentWarning)
				{
					Dictionary<string, object> extras = new Dictionary<string, object>();

					extras ["episode"] = Player.CurrentEpisode.Id;

					extras ["HOScene bundles"] = AlsanorDebug.EnumerableToString(Player.CurrentEpisode.FindAllItems<Scene>().Where(s => s.Bundle != null));
					extras ["HOScene backgrounds"] = AlsanorDebug.EnumerableToString(Player.CurrentEpisode.SceneBackgrounds);
					extras ["Characters"] = AlsanorDebug.EnumerableToString(Player.CurrentEpisode.CharacterDatas);

					Log.Warning("Memory Pressure: Could not destroy any assets anymore.", extras: extras);

					HasSentWarning = true;
				}
			}

			return didUnloadSomething;
		}

		bool TryUnloadingHOSceneBundles()
		{
			bool didUnloadSomething = false;
			IEnumerable<Scene> scenes = this.Player.CurrentEpisode.FindAllItems<Scene>();

			// True when no HOScene is on the main view stack; then every bundle, the current
			// scene's included, is unloaded together with its loaded objects.
			bool isStoryScene = !UIFlowModel.MainViewStack.Any(m => m.View == MainView.HOScene);
			bool isLoadingScene = UIFlowModel.MainViewToLoad ==  MainView.HOScene;

			foreach (Scene scene in scenes)
			{
				if (scene.Bundle != null)
				{
					// An HOScene that is about to load still needs the current scene's bundle, so
					// that bundle is kept.
					if(isLoadingScene && scene == Player.CurrentScene)
					{
						continue;
					}
					AlsanorDebug.Log("Unloading SceneBundle " + scene.Bundle.name);
					// Unload(false) frees only the bundle data and keeps objects already loaded
					// from it; this applies to the current scene while an HOScene is on the stack.
					scene.Bundle.Unload( isStoryScene || scene != Player.CurrentScene );
					UnityEngine.Object.DestroyImmediate(scene.Bundle);
					// Clearing the reference marks the scene as unloaded, so later rounds and the
					// warning extras skip it.
					scene.Bundle = null;
					didUnloadSomething = true;
				}
			}
			Resources.UnloadUnusedAssets();
			if (!didUnloadSomething)
			{
				AlsanorDebug.Log("Failed to unload SceneBundles!");
				return false;
			}
			return didUnloadSomething;
		}

		bool TryUnloadingHOSceneBackgrounds()
		{
			if (Player.CurrentEpisode.SceneBackgrounds.IsNullOrEmptyCollection())
			{
				return false;
			}

			bool didUnloadSomething = false;
			// Keeps the last entry: with three backgrounds, index 0 is removed twice and one
			// remains; with only one, nothing is freed and false is returned.
			while (Player.CurrentEpisode.SceneBackgrounds.Count > 1)
			{
				SceneBackground scBg = Player.CurrentEpisode.SceneBackgrounds.RemoveAndGetAt(0);
				AlsanorDebug.Log("Destroying SceneBackground " + scBg.name);
				foreach (LayerSprite layerSprite in scBg.AllSprites)
				{
					if (layerSprite != null && layerSprite.Sprite != null)
					{
						// Passing true lets DestroyImmediate destroy assets, not only scene
						// objects.
						UnityEngine.Object.DestroyImmediate(layerSprite.Sprite, true);
					}
				}
				UnityEngine.Object.DestroyImmediate(scBg, true);
				didUnloadSomething = true;
			}
			Resources.UnloadUnusedAssets();
			if (!didUnloadSomething)
			{
				AlsanorDebug.Log("Failed to unload SceneBackgrounds!");
				return false;
			}
			return didUnloadSomething;
		}


		bool TryUnloadingCharacterDatas()
		{
			bool didUnloadSomething = false;
			// Outside a dialogue this stays empty, so the data of every character is removed.
			string[] necessarySpeakersForCurrentDialogue = new string[0];
			if (UIFlowModel.CurrentMainView.View == MainView.DialogueScene)
			{
				necessarySpeakersForCurrentDialogue =
					this.Player.CurrentDialogue.Lines.SelectMany(l => l.Speakers.Where(s => s != null).Select(s => s.Id).Distinct()).ToArray();
			}

			Speaker.MoodType[] types = (Speaker.MoodType[])Enum.GetValues(typeof(Speaker.MoodType));

			List<CharacterData> unusedCharacterData = this.Player.CurrentEpisode.CharacterDatas.Values.Where(
				delegate(CharacterData cd) {
					return
						!necessarySpeakersForCurrentDialogue.Any(speakerId => speakerId.EqualsIgnoreCase(cd.name));
				}
			).ToList();
			AlsanorDebug.Log("Destroying CharacterDatas", unusedCharacterData);
			// Entries leave the episode's collection before their objects are destroyed, so no
			// lookup returns a destroyed CharacterData.
			this.Player.CurrentEpisode.CharacterDatas.RemoveAll(unusedCharacterData.Select(cd => cd.name));

			foreach (CharacterData cd in unusedCharacterData)
			{
				if (cd.FrontSprite != null)
				{
					UnityEngine.Object.DestroyImmediate(cd.FrontSprite, true);
				}
				if (cd.BackSprite != null)
				{
					UnityEngine.Object.DestroyImmediate(cd.BackSprite, true);
				}

				// Every mood value is tried, so each mood sprite the data holds is destroyed along
				// with the front and back sprites.
				foreach (Speaker.MoodType mood in types)
				{
					Sprite sprite = cd.GetSpriteForMood(mood);
					if (sprite != null)
					{
						UnityEngine.Object.DestroyImmediate(sprite, true);
					}
				}
                
				UnityEngine.Object.DestroyImmediate(cd, true);
				didUnloadSomething = true;
			}
			Resources.UnloadUnusedAssets();
			if (!didUnloadSomething)
			{
				AlsanorDebug.Log("Failed to unload CharacterDatas!");
				return false;
			}
			return didUnloadSomething;
		}
	}
}
