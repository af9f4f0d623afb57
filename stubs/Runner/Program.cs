// Stand-in for the host program: "encrypt TEXT" prints the cipher text of TEXT for a step's
// ACCESSKEY; "run FILE" runs a task file, one step line a line, and exits non-zero on a failing step.
using System;
using System.IO;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure;
using Microsoft.WindowsAzure.Storage;

namespace Runner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Under Mono a pooled connection is now and then closed under a later request, which
            // loses its response; each storage request gets its own connection.
            OperationContext.GlobalSendingRequest += (sender, e) => e.Request.KeepAlive = false;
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
