/*
 * Merges the process's command-line arguments with extra ones added at run time, so code can test
 * for flags from either source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class CommandLineArgs
{
    private static List<string> _additionnalArgs = new List<string>();
    
    public static List<string> Args
    {
        get
        {
           // The list is rebuilt on every read, and Union also drops duplicate entries.
           return Environment.GetCommandLineArgs().ToList().Union(_additionnalArgs).ToList();
        }

        set
        {
        }
    }
    
    public static bool Contains(string arg)
    {
        // Each argument is lowercased and stripped of every dash before comparing, so "--GPV3"
        // matches Contains("gpv3"), but a query that itself contains a dash never matches.
        return Args.Any(x => x.ToLower().Replace("-", "") == arg.ToLower());
    }
    
    public static void Add(string arg)
    {
        _additionnalArgs.Add(arg);
    }
}
