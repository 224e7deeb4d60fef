namespace DragonChess
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (DragonChess game = new DragonChess())
            {
                game.Run();
            }
        }
    }
}
