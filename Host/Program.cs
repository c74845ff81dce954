namespace Host
{
    /// <summary>The start: plays the game on the engine stand-in.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
