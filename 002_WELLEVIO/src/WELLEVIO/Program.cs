/*
 * Entry point: runs the game singleton and disposes it when Run returns.
 */
namespace WELLEVIO
{
    public static class Program
    {
        public static void Main()
        {
            using (var game = Game.Instance)
                game.Run();
        }
    }
}
