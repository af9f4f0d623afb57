// Stand-in for the host program: "encrypt TEXT" prints the cipher text of TEXT for a step's
// ACCESSKEY; "run FILE" runs a task file, one step line a line, and exits non-zero on a failing step.
using System;
using System.IO;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure;

namespace Runner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var runner = new TaskRunner(Console.Out, typeof(AzurePlugin).Assembly);
            if (args.Length == 2 && args[0] == "encrypt")
            {
                runner.Action("amazurestorage");
                Console.WriteLine(runner.Context.Encrypt(args[1]));
                return 0;
            }
            if (args.Length == 2 && args[0] == "run")
                return runner.RunTask(File.ReadAllLines(args[1]));
            Console.Error.WriteLine("usage: Runner encrypt TEXT | Runner run FILE");
            return 2;
        }
    }
}
