using WELLEVIO;
using Xunit;

// The game is one instance per process with one window, and SaveDataTests points HOME elsewhere for a while,
// so no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameRunner
{
    static bool started;

    /// <summary>
    /// Runs the game's first frame once (Initialize, LoadContent, one Update and Draw), as Program.Main's Run does.
    /// </summary>
    public static void Start()
    {
        lock (typeof(GameRunner))
        {
            if (!started)
            {
                Game.Instance.RunOneFrame();
                started = true;
            }
        }
    }
}
