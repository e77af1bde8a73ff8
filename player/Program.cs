using System;

// The start: builds the first scene (or the scene named as the argument) as the Unity player would, then reads one command a line from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        var runner = new Runner(Console.Out);
        runner.Start(args.Length > 0 ? args[0] : null);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!runner.Execute(line))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        return 0;
    }
}
