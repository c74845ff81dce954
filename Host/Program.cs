using System;

namespace Host
{
    /// <summary>The start: plays the game on the engine stand-in, one typed command per line of standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session session = Session.Start();
            string line;
            while (!session.finished && (line = Console.ReadLine()) != null)
            {
                Console.Write(session.Execute(line));
            }
            return 0;
        }
    }
}
