using WELLEVIO;
using Xunit;

// The game is one instance per process with one window, and SaveDataTests points HOME elsewhere for a while,
// so no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameRunner
{
    static bool started;

    /// <summary>The scenes on top during that boot, in the order they came (each once).</summary>
    public static readonly System.Collections.Generic.List<System.Type> BootScenes = new System.Collections.Generic.List<System.Type>();

    /// <summary>
    /// Runs the game's first frame once (Initialize, LoadContent, one Update and Draw), as Program.Main's Run does,
    /// then its updates until its content has loaded and the title shows.
    /// </summary>
    public static void Start()
    {
        lock (typeof(GameRunner))
        {
            if (!started)
            {
                // The game saves to $HOME/Documents/save_data.bin: the tests' game starts from a fresh save of its own.
                var home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wellevio-tests-" + System.Guid.NewGuid().ToString("N"));
                System.IO.Directory.CreateDirectory(home);
                System.Environment.SetEnvironmentVariable("HOME", home);
                Game.Instance.RunOneFrame();
                // Then the game's Update, 0.1 s a frame, until its content (one manifest item a frame, after the intro)
                // has loaded and the title has faded in: a test that loaded an asset itself before that would make the
                // manifest load it twice.
                var update = typeof(Microsoft.Xna.Framework.Game).GetMethod("Update", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                for (int i = 0; i < 2000 && (Game.Instance.Common.config == null || Game.Instance.TransitionsContainer.Children.Count > 0); i++)
                {
                    update.Invoke(Game.Instance, new object[] { new Microsoft.Xna.Framework.GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.1)) });
                    var top = Game.Instance.Scene.TopScene?.GetType();
                    if (top != null && (BootScenes.Count == 0 || BootScenes[BootScenes.Count - 1] != top))
                        BootScenes.Add(top);
                }
                started = true;
            }
        }
    }
}
