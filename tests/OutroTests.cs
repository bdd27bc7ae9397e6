/*
 * Checks that a Dark story's ending plays its own outro slideshow and song, with four scenes,
 * fixed start times, a cross-fade and a fade-out that leads to the credits. It also checks the
 * final scene's layered or flat illustrations, and that a White story's ending is a different
 * slideshow. PlayToEndScene runs frames until the last scene starts.
 */
using System.Linq;
using Darkness;
using Menu;
using Xunit;

public class OutroTests
{
    /// <summary>The Dark story's ending, played until its last scene is built.</summary>
    private static SlideShow PlayToEndScene()
    {
        Host.Story(Plugin.Dark).GoToEnding();
        var show = (SlideShow)Host.Rw.processManager.currentMainLoop;
        // The slideshow is advanced at 40 frames per second. A last scene starting at 38.6 s needs
        // 1545 frames, including the one added to pass the start.
        Host.Frames((int)(show.playList[3].startAt * 40f) + 1);
        return show;
    }

    [Fact]
    public void TheDarkStorysEndingPlaysItsOutroAndScene()
    {
        var show = PlayToEndScene();
        Assert.Equal(("Darkness_Outro", "RW_Outro_Theme"), (show.slideShowID.value, show.song));
        Assert.Equal(new[] { "Empty", "Outro_1_Left_Swim", "Outro_2_Up_Swim", "Darkness_Outro_End" }, show.playList.Select(s => s.sceneID.value));
        // Every scene after the first starts 0.6 s after its time mark.
        Assert.Equal(new[] { 0f, show.ConvertTime(0, 1, 20) + 0.6f, show.ConvertTime(0, 21, 0) + 0.6f, show.ConvertTime(0, 38, 40) + 0.6f }, show.playList.Select(s => s.startAt));
        Assert.Equal(show.ConvertTime(0, 49, 0) + 0.6f, show.playList[3].fadeOutStartAt);
        Assert.Equal(show.ConvertTime(0, 45, 0), show.playList[3].crossFades.Single().at);
        Assert.True(show.manager.statsAfterCredits);

        var scene = show.scene;
        Assert.Equal(Plugin.Darkness_Outro_End, scene.sceneID);
        // Substring(15) drops a shared 15-character prefix from each illustration file name,
        // leaving the layer names in depth order from 1.6 to 7.
        Assert.Equal(new[] { "bg0", "bg1", "soul", "empty", "dark", "bg2" }, scene.illustrations.Select(i => i.fileName.Substring(15)));
        Assert.Equal(new[] { 1.6f, 1.7f, 2f, 5f, 3f, 7f }, scene.illustrations.Select(i => ((MenuDepthIllustration)i).depth));
        Assert.Equal("outro_darkness_hunter", scene.crossFades.Single().fileName);
        Assert.Same(show, Host.Rw.processManager.currentMainLoop);
        // Running past the last scene's fade-out start moves the process manager to the credits.
        Host.Frames((int)((show.playList[3].fadeOutStartAt - show.playList[3].startAt) * 40f) + 1);
        Assert.Equal(ProcessManager.ProcessID.Credits, Host.Rw.processManager.currentMainLoop.ID);

        // With flat illustrations on, the scene is one flat image. The flag is reset for the tests
        // that follow.
        Host.Rw.flatIllustrations = true;
        Assert.Equal("outro_darkness_Flat", PlayToEndScene().scene.illustrations.Single().fileName);
        Host.Rw.flatIllustrations = false;

        Host.Story(SlugcatStats.Name.White).GoToEnding();
        Assert.NotEqual("Darkness_Outro", ((SlideShow)Host.Rw.processManager.currentMainLoop).slideShowID.value);
    }
}
