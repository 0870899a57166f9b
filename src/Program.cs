/*
 * Runs the gesture builder on the command-line arguments. Any exception becomes exit code -1, a
 * stack trace on stderr and an entry in the Windows event log.
 */
using System;
using System.Diagnostics;

namespace audGestureBuilder
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                var gestureBuilder = new GestureBuilder(args);
                gestureBuilder.Execute();
                Environment.ExitCode = 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.ToString());

                string building = "";
                // The arguments are joined so the log entry shows which build failed.
                foreach (string arg in args)
                {
                    building += arg + " ";
                }

                EventLog.WriteEntry("Audio Build", "GestureBuilder: " + building + " - " + e);
                Environment.ExitCode = -1;
            }
        }
    }
}
