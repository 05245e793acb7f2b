/*
 * Runs Program.Main end to end against an ExamSite on a free loopback port, with accounts s01 and
 * s02. Each test then checks the site's Student records or Main's exit code. xUnit builds a new
 * instance per test, so the constructor gives each test a fresh site. Tests run one at a time
 * because Main, the workers and Console are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExamServer;
using SimPressN5.html;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimPressN5.Tests
{
    /// <summary>
    /// Runs the program's flows against the exam-site stand-in, started afresh for each test.
    /// </summary>
    public class FlowTests
    {
        private readonly ExamSite site;
        private readonly string url;

        public FlowTests()
        {
            // Port 0 lets the system pick an unused port; the listener is stopped at once so the
            // site can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            site = new ExamSite(port, new[] { "s01", "s02" });
            site.Start();
            url = "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// Runs Main as a user does, START now, END 4 s ahead, INTERVAL 0 and empty standard input;
        /// returns its exit code, or null while it still runs after the given seconds.
        /// </summary>
        private int? Run(int seconds, string flow, string first, string last, string more = null)
        {
            // These static counters would otherwise carry over from an earlier test into this run.
            SimTestWorker.curStudentIndex = SimTestWorker1.curStudentIndex = SimMobileTestWorker.curStudentIndex = 0;
            // Any console read then gets end of input at once instead of waiting for a user.
            Console.SetIn(new StringReader(""));
            // The "s" format gives a sortable date and time that DateTime.Parse reads back. The
            // fourth to seventh arguments are START, END and INTERVAL, which puts an extra
            // argument such as nosave at the eighth place.
            List<string> args = new List<string> { flow, url, first, last, DateTime.Now.ToString("s"), DateTime.Now.AddSeconds(4).ToString("s"), "0" };
            if (more != null)
            {
                args.Add(more);
            }
            int? code = null;
            // The thread is a background thread, so a Main still running after the timeout does
            // not keep the test process alive; it yields null.
            Thread main = new Thread(() => code = Program.Main(args.ToArray())) { IsBackground = true };
            main.Start();
            main.Join(TimeSpan.FromSeconds(seconds));
            return code;
        }

        private void AssertHandedInAndMarked(string flow)
        {
            // Both accounts must answer at least the first problem, be handed in and be marked
            // within 60 seconds.
            Assert.Equal(0, Run(60, flow, "s01", "s02"));
            foreach (Student s in site.Students.Values)
            {
                Assert.Contains(ExamSite.ProblemIDs[0], s.Answers.Keys);
                Assert.True(s.HandedIn);
                Assert.NotNull(s.Score);
            }
        }

        [Fact]
        public void InitParamExpandsTheNameRangeInEveryWorker()
        {
            var ranges = new Func<string, string, List<string>>[]
            {
                (a, b) => { SimTestWorker.InitParam("u", a, b); return SimTestWorker.StudentNameList; },
                (a, b) => { SimTestWorker1.InitParam("u", a, b, DateTime.Now, 1); return SimTestWorker1.StudentNameList; },
                (a, b) => { SimTestWorker2.InitParam("u", a, b); return SimTestWorker2.StudentNameList; },
                (a, b) => { SimMobileTestWorker.InitParam("u", a, b); return SimMobileTestWorker.StudentNameList; },
            };
            foreach (var range in ranges)
            {
                // Zero-padded names keep their width, a single-name range gives one name, and s1
                // to s10 yields names without padding.
                Assert.Equal(new[] { "s0008", "s0009", "s0010", "s0011", "s0012" }, range("s0008", "s0012"));
                Assert.Equal(new[] { "s0007" }, range("s0007", "s0007"));
                Assert.Equal(Enumerable.Range(1, 10).Select(n => "s" + n), range("s1", "s10"));
            }
        }

        [Fact]
        public void ExamFlowAnswersHandsInAndIsMarked()
        {
            AssertHandedInAndMarked("exam");
        }

        [Fact]
        public void ExamV1FlowAnswersFromTheFirstProblemHandsInAndIsMarked()
        {
            AssertHandedInAndMarked("exam-v1");
        }

        [Fact]
        public void TestonlineFlowSavesAnswers()
        {
            Assert.Equal(0, Run(180, "testonline", "s01", "s02"));
            foreach (Student s in site.Students.Values)
            {
                Assert.True(s.TestCreated);
                Assert.Equal(ExamSite.ProblemIDs.Length, s.Answers.Count);
            }
        }

        [Fact]
        public void MobileFlowAnswersEveryProblem()
        {
            Assert.Equal(0, Run(60, "mobile", "s01", "s02"));
            foreach (Student s in site.Students.Values)
            {
                Assert.Equal(ExamSite.ProblemIDs.Length, s.Answers.Count);
            }
        }

        [Fact]
        public void NoSaveRunsTheExamWithoutSavingAnswers()
        {
            // With nosave, each student is still handed in but the site records no answers.
            Assert.Equal(0, Run(60, "exam", "s01", "s02", "nosave"));
            foreach (Student s in site.Students.Values)
            {
                Assert.True(s.HandedIn);
                Assert.Empty(s.Answers);
            }
        }

        [Fact]
        public void RefusedTestonlineLoginIsCountedAndHandedToTheScreen()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Worker threads write to the console at once, so the capture is wrapped in a
            // synchronized writer.
            Console.SetOut(TextWriter.Synchronized(output));
            // ErrCount is static and may hold errors from earlier tests, so only its growth is
            // checked.
            int before = SimTestWorker1.ErrCount;
            try
            {
                // x01 is no account, so its login is refused; the test expects Main still running
                // after 12 seconds.
                Assert.Null(Run(12, "testonline", "x01", "x01"));
            }
            finally
            {
                // The real console comes back even when the assert throws.
                Console.SetOut(console);
            }
            Assert.True(SimTestWorker1.ErrCount > before);
            Assert.Contains("errors: ", output.ToString());
        }

        [Fact]
        public void MobileRunAfterHandingInFindsNoExamAndEnds()
        {
            HttpHelper http = new HttpHelper();
            // The three calls share this HttpHelper's cookie, so s01 is logged in, creates its
            // test and hands in an empty answer list.
            http.Post(url + "/StudentCenter/EnterFromClient.aspx?UserName=s01&Password=s01", new Dictionary<string, string>());
            http.Post(url + "/StudentCenter/Exam/ajax/Paper.aspx", new Dictionary<string, string> { { "action", "createTest" } });
            http.Post(url + "/StudentCenter/Exam/ajax/Problem.aspx", new Dictionary<string, string> { { "action", "saveAnswer" }, { "answer", "[]" }, { "submitPaper", "true" } });

            // With s01 already handed in, the mobile run must end within 10 seconds, return 0 and
            // save no answers.
            Assert.Equal(0, Run(10, "mobile", "s01", "s01"));
            Assert.Empty(site.Students["s01"].Answers);
        }

        [Fact]
        public void TooFewArgumentsOrAnUnknownFlowPrintUsageAndFail()
        {
            // Too few arguments or an unknown flow name make Main return 1 before any worker is
            // set up.
            Assert.NotEqual(0, Program.Main(new[] { "exam", url, "s01" }));
            Assert.NotEqual(0, Program.Main(new[] { "quiz", url, "s01", "s02" }));
        }
    }
}
