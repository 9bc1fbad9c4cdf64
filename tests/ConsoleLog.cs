using System;
using System.IO;

// What the game writes to its log (standard output) while an action runs.
public static class ConsoleLog
{
    public static string While(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
