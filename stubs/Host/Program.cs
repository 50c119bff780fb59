// The start: runs the app as the phone would, prints the screen, then takes each argument as a
// user's action (a text taps what shows it; Name=value types or picks; back, menu, sleep,
// resume) and prints the screen after each.
using System;

namespace BracketMaster.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Screen screen = Screen.Start();
            Console.WriteLine(screen.Render());
            foreach (string action in args)
            {
                Console.WriteLine($">> {action}");
                string said = screen.Do(action);
                if (said != null)
                    Console.WriteLine(said);
                Console.WriteLine(screen.Render());
            }
            return 0;
        }
    }
}
