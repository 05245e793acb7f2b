/*
 * Checks the arguments, gives one of three worker families its settings, then runs one background
 * thread per name in that worker's StudentNameList and waits for every thread to end. The
 * testonline flow passes its times to InitParam as values, while the other two let ReadTimes write
 * straight into the worker's static fields. The threads get no name, so which student each one
 * handles is left to the worker. Main returns 1 on bad arguments and 0 once all threads have
 * joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using SimPressN5.html;

namespace SimPressN5
{
    /// <summary>
    /// Sets one flow's settings and runs one thread per student until all of them end.
    /// </summary>
    static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4 || !new[] { "exam", "exam-v1", "testonline", "mobile" }.Contains(args[0]))
            {
                Console.WriteLine("usage: SimPressN5 exam|exam-v1|testonline|mobile URL FIRST LAST [START] [END] [INTERVAL] [nosave]");
                return 1;
            }
            // Without this, the per-host connection limit would make the student threads queue
            // behind each other's requests to the one site.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            List<string> names;
            ThreadStart flow;
            if (args[0] == "testonline")
            {
                // These locals start from the worker's current values, so any of START or INTERVAL
                // that is left out keeps that value when passed to InitParam.
                DateTime startTime = SimTestWorker1.StartTime, endTime = DateTime.MaxValue;
                int interval = SimTestWorker1.Interval;
                ReadTimes(args, ref startTime, ref endTime, ref interval);
                SimTestWorker1.InitParam(args[1], args[2], args[3], startTime, interval);
                // Every thread below runs StartSimTest on the one instance GetInstance returns, so
                // this handler is shared; the tests look for its "errors: " text.
                SimTestWorker1.GetInstance().delegateOutputError = (sb, count) => Console.WriteLine("errors: " + count);
                names = SimTestWorker1.StudentNameList;
                flow = SimTestWorker1.GetInstance().StartSimTest;
            }
            else if (args[0] == "mobile")
            {
                SimMobileTestWorker.InitParam(args[1], args[2], args[3]);
                // ReadTimes runs after InitParam, so the times given on the command line are
                // written into the static fields last.
                ReadTimes(args, ref SimMobileTestWorker.StartTime, ref SimMobileTestWorker.EndTime, ref SimMobileTestWorker.Interval);
                names = SimMobileTestWorker.StudentNameList;
                flow = () => new SimMobileTestWorker().StartSimTest();
            }
            else
            {
                SimTestWorker.InitParam(args[1], args[2], args[3]);
                ReadTimes(args, ref SimTestWorker.StartTime, ref SimTestWorker.EndTime, ref SimTestWorker.Interval);
                // nosave is read only as the eighth argument, so START, END and INTERVAL must all
                // be given before it.
                SimTestWorker.NoSaveAnswer = args.Length > 7 && args[7] == "nosave";
                names = SimTestWorker.StudentNameList;
                if (args[0] == "exam")
                {
                    flow = () => new SimTestWorker().StartSimTest();
                }
                else
                {
                    flow = () => new SimTestWorker().StartSimTestV1();
                }
            }
            // For example, FIRST s0008 and LAST s0012 give five names and so five threads, all
            // running the same flow delegate.
            List<Thread> threads = names.Select(n => new Thread(flow) { IsBackground = true }).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            return 0;
        }

        /// <summary>
        /// START, END and INTERVAL (seconds) where given; what is left out keeps its value.
        /// </summary>
        private static void ReadTimes(string[] args, ref DateTime startTime, ref DateTime endTime, ref int interval)
        {
            // A START, END or INTERVAL that does not parse throws FormatException out of Main.
            // With six arguments, START and END are set and the interval keeps its value.
            if (args.Length > 4)
            {
                startTime = DateTime.Parse(args[4]);
            }
            if (args.Length > 5)
            {
                endTime = DateTime.Parse(args[5]);
            }
            if (args.Length > 6)
            {
                interval = int.Parse(args[6]);
            }
        }
    }
}
