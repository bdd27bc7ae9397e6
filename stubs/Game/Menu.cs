// Stand-in for the game's menus: the main menu, the intro roll, slideshows and scenes with their illustrations.
using System.Collections.Generic;
using UnityEngine;

namespace Menu
{
    public class Menu : MainLoopProcess
    {
        public FContainer container = new();
        public Menu(ProcessManager manager) : base(manager) { }
    }

    public class MenuObject
    {
        public Menu menu;
        public MenuObject owner;
        public MenuObject(Menu menu, MenuObject owner)
        {
            this.menu = menu;
            this.owner = owner;
        }
    }

    public class MainMenu : Menu
    {
        /// <summary>
        /// showRegionSpecificBkg is ignored here, unlike the game's main menu.
        /// </summary>
        public MainMenu(ProcessManager manager, bool showRegionSpecificBkg) : base(manager) { }
    }

    public class IntroRoll : Menu
    {
        public string[] illustrationNames;

        public IntroRoll(ProcessManager manager) : base(manager)
        {
            string[] names = new string[] { "survivor", "monk", "hunter", "saint" };
            illustrationNames = names;
        }
    }

    public class MenuIllustration : MenuObject
    {
        public enum CrossfadeType { Standard }

        public string folderName, fileName;
        public Vector2 pos;
        public CrossfadeType crossfadeMethod;

        /// <summary>Loads its image file from the active mods' folders; a missing file fails.</summary>
        public MenuIllustration(Menu menu, MenuObject owner, string folderName, string fileName, Vector2 pos, bool crispPixels, bool anchorCenter) : base(menu, owner)
        {
            this.folderName = folderName;
            this.fileName = fileName;
            this.pos = pos;
            // Here only the file's existence is checked: nothing is loaded, and crispPixels and
            // anchorCenter are ignored, where the game loads the image as a texture.
            string path = AssetManager.ResolveFilePath(folderName + "/" + fileName + ".png");
            if (!System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException("No illustration " + path);
        }
    }

    public class MenuDepthIllustration : MenuIllustration
    {
        public enum MenuShader { Basic }

        public float depth;
        public MenuShader shader;

        public MenuDepthIllustration(Menu menu, MenuObject owner, string folderName, string fileName, Vector2 pos, float depth, MenuShader shader) : base(menu, owner, folderName, fileName, pos, false, false)
        {
            this.depth = depth;
            this.shader = shader;
        }
    }

    public class MenuScene : MenuObject
    {
        public class SceneID : ExtEnum<SceneID>
        {
            public SceneID(string value, bool requestLoad = false) : base(value, requestLoad) { }
            public static readonly SceneID Empty = new("Empty"), Outro_1_Left_Swim = new("Outro_1_Left_Swim"), Outro_2_Up_Swim = new("Outro_2_Up_Swim");
        }

        public SceneID sceneID;
        public string sceneFolder;
        public bool flatMode;
        public List<MenuIllustration> illustrations = new(), crossFades = new();

        /// <summary>A scene registered for its id is built by its builder.</summary>
        public MenuScene(Menu menu, MenuObject owner, SceneID sceneID, bool flatMode) : base(menu, owner)
        {
            this.sceneID = sceneID;
            this.flatMode = flatMode;
            // An id with no registered builder leaves the scene empty here, where the game builds
            // its own scenes from their ids.
            if (Nutils.hook.SceneHook.scenes.TryGetValue(sceneID, out var build)) build(this);
        }

        public void AddIllustration(MenuIllustration illustration) => illustrations.Add(illustration);
        public void AddCrossfade(MenuIllustration illustration) => crossFades.Add(illustration);
    }

    public class SlideShow : Menu
    {
        public class SlideShowID : ExtEnum<SlideShowID>
        {
            public SlideShowID(string value, bool requestLoad = false) : base(value, requestLoad) { }
        }

        public class Scene
        {
            public MenuScene.SceneID sceneID;
            public float startAt, fadeInDoneAt, fadeOutStartAt;
            public List<(float at, int duration)> crossFades = new();

            public Scene(MenuScene.SceneID sceneID, float startAt, float fadeInDoneAt, float fadeOutStartAt)
            {
                this.sceneID = sceneID;
                this.startAt = startAt;
                this.fadeInDoneAt = fadeInDoneAt;
                this.fadeOutStartAt = fadeOutStartAt;
            }

            public void AddCrossFade(float t, int fadeDuration) => crossFades.Add((t, fadeDuration));
        }

        public SlideShowID slideShowID;
        public string song;
        public List<Scene> playList = new();
        public ProcessManager.ProcessID processAfterSlideShow;
        public MenuScene scene;
        private float time;
        private int current = -1;

        /// <summary>
        /// playList starts empty in this stub, where the game's constructor fills it, with the song
        /// and next process, for its own ids.
        /// </summary>
        public SlideShow(ProcessManager manager, SlideShowID slideShowID) : base(manager) => this.slideShowID = slideShowID;

        /// <summary>Each playlist scene is built when its time comes; after the last one's fade-out the process after the slideshow takes over.</summary>
        public override void RawUpdate(float dt)
        {
            time += dt;
            while (current + 1 < playList.Count && time >= playList[current + 1].startAt)
                scene = new MenuScene(this, null, playList[++current].sceneID, manager.rainWorld.flatIllustrations);
            if (playList.Count > 0 && time > playList[^1].fadeOutStartAt) manager.RequestMainProcessSwitch(processAfterSlideShow);
        }

        public float ConvertTime(int minutes, int seconds, int pps) => minutes * 60f + seconds + pps / 100f;
    }
}
