using System;

namespace Example
{
    /// <summary>
    /// The console start: `dotnet run --project example [-- --language CODE]`. Launches the game at
    /// scene 0, then runs typed lines (wait SECONDS, press KEY, release KEY, click TYPE.METHOD
    /// [NUMBER], drag DY) and prints the screen after each.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string language = "en";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--language")
                {
                    language = args[i + 1];
                }
            }

            Host.Boot(language);
            Console.Write(Host.Screen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                try
                {
                    Console.Write(Host.Run(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                }
            }
            return 0;
        }
    }
}
