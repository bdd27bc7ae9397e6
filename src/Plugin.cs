/*
 * Sets up a BepInEx plugin for Rain World that registers game hooks, an outro slideshow and scene,
 * and a dream, then defers loading assets and subsystem hooks to the mods-init stage, guarded so
 * that work runs once. Every Debug.Log(object) call is detoured into a queue and printed through
 * the original method after each RainWorld.Update. The renderer hooks share lastLayer to put the
 * earlier top layer back after a batch drawn with the noise-grid shader. The "darkness" slugcat
 * name is created only after PostModsInit, and the developer spear key checks it.
 */
using BepInEx;
using System;
using System.Collections.Generic;
using System.IO;
using MonoMod.RuntimeDetour;
using Darkness.Option;
using RWCustom;
using Darkness.Hooks;
using System.Runtime.CompilerServices;
using Menu;
using Darkness.Objects;
using Darkness.Dream;
using Nutils.hook;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Darkness
{
	[BepInPlugin("darkness", "Darkness", "1.1.0")]
	public class Plugin : BaseUnityPlugin
	{
		/// <summary>
		/// Captured from the first detoured Debug.Log call and used to print queued messages; it
		/// stays null until that first call.
		/// </summary>
		private static Action<object> orig_DebugLog;
		/// <summary>
		/// Static because the static detour fills it and the instance Update hook drains it.
		/// </summary>
		private static Queue<object> queue = new();
		public static Menu.SlideShow.SlideShowID Darkness_Outro = new Menu.SlideShow.SlideShowID("Darkness_Outro", requestLoad: true);
		public static MenuScene.SceneID Darkness_Outro_End = new MenuScene.SceneID("Darkness_Outro_End", requestLoad: true);
		/// <summary>
		/// Top render layer saved before a noise-grid batch; it is cleared when the renderer clears
		/// or when its atlas is cleared.
		/// </summary>
		private FFacetRenderLayer lastLayer;
		public static bool DevEnabled;

		private void OnEnable()
		{
			On.RainWorld.OnModsInit += this.RainWorld_OnModsInit;
			On.RainWorld.PostModsInit += this.RainWorld_PostModsInit;
			SceneHook.AddOutroSlideShow("darkness", "RW_Outro_Theme", Darkness_Outro, BuildOutro);
			SceneHook.AddScene(Darkness_Outro_End, BuildDarknessScene);
			DreamSessionHook.RegisterDream(new DarknessDream());
			On.RainWorld.Update += this.RainWorld_Update;
			// Looks up the private static Debug_Log by its name through reflection, so renaming
			// that method breaks this detour.
			new Hook(typeof(Debug).GetMethod("Log", new[] { typeof(object) }), typeof(Plugin).GetMethod("Debug_Log", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static));
			On.WorldLoader.NextActivity += this.WorldLoader_NextActivity;
			// Created here so it already exists when RainWorld_OnModsInit registers it with
			// MachineConnector.
			options = new DarknessOptions();
		}

		/// <summary>
		/// Swallows exceptions from the original world loading step and logs them together with the
		/// loader's current activity.
		/// </summary>
		private void WorldLoader_NextActivity(On.WorldLoader.orig_NextActivity orig, WorldLoader self)
		{
			try
			{
				orig.Invoke(self);
			}catch(Exception e)
			{
				Debug.LogException(e);
				Log(self.activity.ToString());
			}
		}

		private void RainWorld_Update(On.RainWorld.orig_Update orig, RainWorld self)
		{
			orig.Invoke(self);
			// A message is queued only after orig_DebugLog has been set, so a non-empty queue
			// always has a delegate to print it.
			while(queue.Count != 0)
				orig_DebugLog(queue.Dequeue());
		}

		/// <summary>
		/// Messages are held, not printed, until the next RainWorld.Update. The Log helpers below
		/// also pass through here.
		/// </summary>
		private static void Debug_Log(Action<object> orig, object message)
		{
			if(orig_DebugLog == null)
				orig_DebugLog = orig;
			queue.Enqueue(message);
		}

		private void BuildOutro(SlideShow self)
		{
			self.playList.Add(new SlideShow.Scene(MenuScene.SceneID.Empty, 0f, 0f, 0f));
			self.playList.Add(new SlideShow.Scene(MenuScene.SceneID.Outro_1_Left_Swim, self.ConvertTime(0, 1, 20), self.ConvertTime(0, 5, 0), self.ConvertTime(0, 17, 0)));
			self.playList.Add(new SlideShow.Scene(MenuScene.SceneID.Outro_2_Up_Swim, self.ConvertTime(0, 21, 0), self.ConvertTime(0, 25, 0), self.ConvertTime(0, 37, 0)));
			SlideShow.Scene scene = new SlideShow.Scene(Darkness_Outro_End, self.ConvertTime(0, 38, 40), self.ConvertTime(0, 41, 0), self.ConvertTime(0, 49, 0));
			self.playList.Add(scene);
			scene.AddCrossFade(self.ConvertTime(0, 45, 0), 120);

			// Starts at 1 so the leading Empty scene stays at 0; each later time moves by 0.6, so
			// a startAt of t becomes t + 0.6.
			for(int i = 1; i < self.playList.Count; i++)
			{
				self.playList[i].startAt += 0.6f;
				self.playList[i].fadeInDoneAt += 0.6f;
				self.playList[i].fadeOutStartAt += 0.6f;
			}
			// When the slideshow ends it goes to the credits, and statistics are shown after them.
			self.processAfterSlideShow = ProcessManager.ProcessID.Credits;
			self.manager.statsAfterCredits = true;
		}

		public void BuildDarknessScene(MenuScene self)
		{
			self.sceneFolder = "scenes/outro_darkness";
			// Flat mode uses one image. Otherwise stacked depth illustrations are added in this
			// order, each with its own depth value.
			if(self.flatMode)
				self.AddIllustration(new MenuIllustration(self.menu, self, self.sceneFolder, "outro_darkness_Flat", new Vector2(71f, 49f), crispPixels: false, anchorCenter: true));
			else
			{
				MenuDepthIllustration depth = new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_dark", new Vector2(71f, 49f), 3f, MenuDepthIllustration.MenuShader.Basic)
				{
					crossfadeMethod = MenuIllustration.CrossfadeType.Standard
				};
				MenuDepthIllustration depth2 = new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_hunter", new Vector2(71f, 49f), 5, MenuDepthIllustration.MenuShader.Basic)
				{
					crossfadeMethod = MenuIllustration.CrossfadeType.Standard
				};
				self.AddIllustration(new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_bg0", new Vector2(71f, 49f), 1.6f, MenuDepthIllustration.MenuShader.Basic));
				self.AddIllustration(new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_bg1", new Vector2(71f, 49f), 1.7f, MenuDepthIllustration.MenuShader.Basic));
				self.AddIllustration(new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_soul", new Vector2(71f, 49f), 2f, MenuDepthIllustration.MenuShader.Basic));
				self.AddIllustration(new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_empty", new Vector2(71f, 49f), 5, MenuDepthIllustration.MenuShader.Basic));
				// The "hunter" illustration is never added directly; it is only registered through
				// AddCrossfade, and the "dark" one is added after it.
				self.AddCrossfade(depth2);
				self.AddIllustration(depth);
				self.AddIllustration(new MenuDepthIllustration(self.menu, self, self.sceneFolder, "outro_darkness_bg2", new Vector2(71f, 49f), 7f, MenuDepthIllustration.MenuShader.Basic));
			}
		}

		private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
		{
			// A failure in the original call or another mod's init is caught, so Darkness
			// initialisation still runs.
			try
			{
				orig.Invoke(self);
			}catch(Exception e)
			{
				Debug.LogException(e);
				Log("Other mod init failed \n {0}", e.ToString());
			}
			try
			{
				// Guards against registering hooks and loading assets twice if OnModsInit runs
				// again.
				if(!isInited)
				{
					LoadRes();
					PlayerHooks.OnModsInit();
					SessionHooks.OnModsInit();
					SpearHook.OnModsInit();
					LightHooks.OnModsInit();
					PlayerGraphicsHooks.OnModsInit();
					OracleHooks.OnModsInit();
					ModFixer.OnModsInit();
					On.FRenderer.GetFacetRenderLayer += FRenderer_NoiseLightBatching;
					On.FRenderer.Clear += FRenderer_Clear;
					On.FRenderer.ClearLayersThatUseAtlas += FRenderer_ClearLayersThatUseAtlas;
					Log("Darkness mod inited!");
					MachineConnector.SetRegisteredOI("darkness", options);
					this.Logger.LogInfo("Darkness mod inited!");
					// The developer spear key is hooked only when this file can be resolved.
					if(File.Exists(AssetManager.ResolveFilePath("chantingpity.dev")))
					{
						DevEnabled = true;
						On.RainWorldGame.RawUpdate += RainWorldGame_RawUpdate;
					}
					isInited = true;
				}
			} catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private void RainWorldGame_RawUpdate(On.RainWorldGame.orig_RawUpdate orig, RainWorldGame self, float dt)
		{
			orig.Invoke(self, dt);
			// Works only in a Darkness story session. K spawns a spear at player 0's position,
			// marks it dark, realizes it in camera 0's room and puts it in player 0's hand 0.
			if(self.StoryCharacter != Dark)
				return;
			if(Input.GetKeyDown(KeyCode.K))
			{
				AbstractSpear spear = new AbstractSpear(self.world, null, self.Players[0].pos, self.GetNewID(), false, false);
				SpearHook.SetDarkForSpear(spear);
				spear.RealizeInRoom();
				self.cameras[0].room.AddObject(spear.realizedObject);
				(self.Players[0].realizedCreature as Player).SlugcatGrab(spear.realizedObject, 0);
			}
		}

		private void FRenderer_ClearLayersThatUseAtlas(On.FRenderer.orig_ClearLayersThatUseAtlas orig, FRenderer self, FAtlas atlas)
		{
			orig.Invoke(self, atlas);
			// A saved layer tied to a cleared atlas must not be restored later.
			if(lastLayer != null && lastLayer.atlas == atlas)
				lastLayer = null;
		}
		private void FRenderer_NoiseLightBatching(On.FRenderer.orig_GetFacetRenderLayer orig, FRenderer self, out FFacetRenderLayer renderLayer, out int firstFacetIndex, FFacetType facetType, FAtlas atlas, FShader shader, int numberOfFacetsNeeded)
		{
			// Does nothing unless LoadRes registered the noise-grid shader.
			if(Custom.rainWorld.Shaders.ContainsKey("DarknessNoiseGridBase"))
			{
				// When a different shader asks for a layer while the noise-grid layer is on top,
				// the saved layer is made top again before the original call, so that call sees
				// the earlier layer as the top one. For example, shader A, then noise-grid, then
				// A: the third request finds A's layer on top again.
				if(shader != Custom.rainWorld.Shaders["DarknessNoiseGridBase"] && self._topLayer?._shader == Custom.rainWorld.Shaders["DarknessNoiseGridBase"] && lastLayer != null)
				{
					self._topLayer = lastLayer;
					lastLayer = null;
				}
				// Remember the layer that was on top before the noise-grid shader takes over, so
				// it can be restored later. The noise-grid layer itself is never the one to restore.
				if(shader == Custom.rainWorld.Shaders["DarknessNoiseGridBase"] && self._topLayer?._shader != Custom.rainWorld.Shaders["DarknessNoiseGridBase"] && self._topLayer != null)
					lastLayer = self._topLayer;
			}
			orig.Invoke(self, out renderLayer, out firstFacetIndex, facetType, atlas, shader, numberOfFacetsNeeded);
		}
		private void FRenderer_Clear(On.FRenderer.orig_Clear orig, FRenderer self)
		{
			orig.Invoke(self);
			// Any saved layer belongs to the cleared frame and must not be restored.
			lastLayer = null;
		}

		private void RainWorld_PostModsInit(On.RainWorld.orig_PostModsInit orig, RainWorld self)
		{
			orig.Invoke(self);
			// Until this runs Dark is null, so the developer key check cannot match earlier.
			Dark = new SlugcatStats.Name("darkness");
		}

		private void LoadRes()
		{
			Futile.atlasManager.LoadImage("texture/DarkSpear");
			AssetBundle assets = AssetBundle.LoadFromFile(AssetManager.ResolveFilePath("assets/darkness"));
			foreach(Shader shader in assets.LoadAllAssets<Shader>())
			{
				// Takes the part after the first "/" of the bundle's shader name, so
				// "X/NoiseGridBase" is stored as "DarknessNoiseGridBase".
				var n = Regex.Split(shader.name, "/")[1];
				Custom.rainWorld.Shaders.Add("Darkness" + n, FShader.CreateShader("Darkness" + n, shader));
			}
			Log("Loaded res");
		}

		public static SlugcatStats.Name Dark;

		public static DarknessOptions options;

		public static bool isInited;

		/// <summary>
		/// Adds the "[Darkness]" prefix, which the formatting overload below does not.
		/// </summary>
		public static void Log(string m) => Debug.Log("[Darkness] " + m);

		public static void Log(string f, params object[] args) => Debug.Log(string.Format(f, args));
	}
}
