// Stand-in for the host program: "encrypt TEXT" prints the cipher text of TEXT for a step's
// ACCESSKEY; "run FILE" runs a task file, one step line a line, and exits non-zero on a failing step.
using System;
using System.IO;
using System.Net;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure;
using Microsoft.WindowsAzure.Storage;

namespace Runner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Under Mono a request's response is now and then lost, and the client's retry then
            // finds its own result: a DELETE sent without a Content-Length, or a body sent after
            // waiting for "100 Continue". DELETEs carry their empty length and bodies go at once.
            ServicePointManager.Expect100Continue = false;
            OperationContext.GlobalSendingRequest += (sender, e) => { if (e.Request.Method == "DELETE") e.Request.ContentLength = 0; };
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
