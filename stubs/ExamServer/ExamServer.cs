// Stand-in for the exam site (the training centre whose address is SimPressN5's URL), which can't be had here:
// it serves the calls of the four worker flows on 127.0.0.1 and keeps each student's exam in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExamServer
{
    /// <summary>
    /// What the site keeps of one account.
    /// </summary>
    public class Student
    {
        public string Name;
        public int UserID;
        public bool LoggedIn, TestCreated, HandedIn;
        public readonly Dictionary<int, int> Answers = new Dictionary<int, int>(); // problem id -> option
        public int Current = 1; // question on the testonline page, 1..5
        public int? Score;
    }

    /// <summary>
    /// One exam of five problems with four options each, open to the given accounts.
    /// </summary>
    public class ExamSite
    {
        public const int PaperID = 31, ArrangeID = 57;
        public static readonly int[] ProblemIDs = { 1201, 1202, 1203, 1204, 1205 };
        private static readonly int[] AnswerKey = { 2, 0, 3, 1, 2 };
        private static readonly string Options = JsonConvert.SerializeObject(new[] { "A", "B", "C", "D" });

        public readonly Dictionary<string, Student> Students = new Dictionary<string, Student>();
        private readonly Dictionary<string, Student> sessions = new Dictionary<string, Student>();
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Each account's password is its own name; user ids run from 435 in the order given.
        /// </summary>
        public ExamSite(int port, IEnumerable<string> accounts)
        {
            foreach (string name in accounts)
            {
                Students[name] = new Student { Name = name, UserID = 435 + Students.Count };
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string reply;
            try
            {
                NameValueCollection p = HttpUtility.ParseQueryString(context.Request.Url.Query);
                p.Add(HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()));
                Cookie cookie = context.Request.Cookies["sid"];
                lock (Students)
                {
                    Student student;
                    sessions.TryGetValue(cookie == null ? "" : cookie.Value, out student);
                    reply = Reply(context.Request.Url.AbsolutePath.ToLowerInvariant() + "?" + p["action"], p, student, response);
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                reply = ex.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            response.ContentType = "text/html; charset=utf-8";
            response.Close(body, false);
        }

        /// <summary>
        /// call is the lower-case path, "?" and the action field.
        /// </summary>
        private string Reply(string call, NameValueCollection p, Student s, HttpListenerResponse response)
        {
            if (call == "/studentcenter/enterfromclient.aspx?" || call == "/studentcenter/testonline/loginfromclient.aspx?" || call == "/commoncmp/data/_user.aspx?CheckLogin")
            {
                return Login(p, response);
            }
            if (s == null)
            {
                return "未登录";
            }
            // A call that names a student by userID is served as that student's.
            s = Students.Values.FirstOrDefault(x => x.UserID.ToString() == p["userID"]) ?? s;
            bool open = !s.HandedIn;
            bool testing = s.TestCreated && open;
            switch (call)
            {
                case "/commoncmp/data/_user.aspx?getLoginUserInfo":
                    return JsonConvert.SerializeObject(new { userID = s.UserID });
                case "/studentcenter/exam/examlist.aspx?":
                    return open ? "<a href=\"javascript:StartExam(" + PaperID + "," + ArrangeID + ")\">" : "<p></p>";
                case "/studentcenter/testonline/examlist.aspx?":
                    return open ? "<a href=\"javascript:StartArrange(" + PaperID + "," + ArrangeID + ")\">" : "<p></p>";
                case "/studentcenter/mytest/data/untestpaperlist.aspx?getPaperList":
                    return JsonConvert.SerializeObject(new { data = open ? new[] { new { paperID = PaperID, arrangeID = ArrangeID } } : new object[0] });
                case "/studentcenter/exam/ajax/paper.aspx?GetCurrentExamList":
                    return JsonConvert.SerializeObject(new { data = open ? new[] { new { PaperID, TestArrangeID = ArrangeID } } : new object[0] });
                case "/studentcenter/exam/ajax/paper.aspx?createTest":
                case "/studentcenter/exam/createtest.aspx?createTest":
                case "/mobileexam/handler/exam-before.ashx?CreateTest":
                    return CreateTest(s, open).ToString().ToLowerInvariant();
                case "/studentcenter/testonline/createtest.aspx?":
                    return p["PaperID"] == PaperID.ToString() && p["TestArrangeID"] == ArrangeID.ToString() && CreateTest(s, open)
                        ? "<script>location.href='beforeTest.aspx'</script>" : "试卷不存在";
                case "/studentcenter/testonline/beforetest.aspx?":
                    return "<a href=\"ShowProblem.aspx\">" + s.Name + "</a>";
                case "/studentcenter/exam/ajax/problem.aspx?getProblemDetails":
                    int pID = int.Parse(p["pID"]);
                    int i = pID == 0 ? 0 : Array.IndexOf(ProblemIDs, pID);
                    if (!testing || i < 0)
                    {
                        return "试题不存在";
                    }
                    return JsonConvert.SerializeObject(new
                    {
                        pID = ProblemIDs[i],
                        preProblemID = i > 0 ? ProblemIDs[i - 1] : 0,
                        nextProblemID = i < ProblemIDs.Length - 1 ? ProblemIDs[i + 1] : 0,
                        subs = Options,
                        curProgress = Progress(s)
                    });
                case "/studentcenter/exam/ajax/problem.aspx?getUserAnswer":
                    int answer;
                    return s.Answers.TryGetValue(int.Parse(p["pID"]), out answer) ? answer.ToString() : "";
                case "/mobileexam/handler/exam-main.ashx?LoadProblemList":
                    return testing ? JsonConvert.SerializeObject(new { data = ProblemIDs.Select(id => new { pID = id, curProgress = Progress(s), subs = Options }) }) : "试题不存在";
                case "/studentcenter/exam/ajax/problem.aspx?saveAnswer":
                case "/mobileexam/handler/exam-main.ashx?saveAnswer":
                    if (!testing)
                    {
                        return "false";
                    }
                    foreach (JToken item in JArray.Parse(p["answer"]))
                    {
                        Save(s, (int)item["problemID"], int.Parse((string)item["main"]));
                    }
                    if (p["submitPaper"] == "true")
                    {
                        s.HandedIn = true;
                        Console.WriteLine("handed in: " + s.Name + ", " + s.Answers.Count + " answered");
                    }
                    return "true";
                case "/studentcenter/testonline/testcontrol.aspx?":
                    if (!testing)
                    {
                        return "false";
                    }
                    Save(s, ProblemIDs[s.Current - 1], int.Parse(p["MYKEY"]));
                    s.Current = Math.Max(1, Math.Min(ProblemIDs.Length, s.Current + int.Parse(p["Next"])));
                    return "true";
                case "/studentcenter/testonline/showproblem.aspx?":
                    return testing ? "<div>题号：<strong>" + s.Current + "</strong>/" + ProblemIDs.Length + "</div>" : "试题不存在";
                case "/studentcenter/testonline/ringin.wav?":
                    return "RIFF";
                case "/studentcenter/exam/ajax/paper.aspx?countUnDoneProblems":
                    return (ProblemIDs.Length - s.Answers.Count).ToString();
                case "/studentcenter/exam/ajax/paper.aspx?markPaper":
                    s.Score = ProblemIDs.Where((id, k) => s.Answers.ContainsKey(id) && s.Answers[id] == AnswerKey[k]).Count();
                    Console.WriteLine("marked: " + s.Name + ", score " + s.Score);
                    return s.Score.ToString();
                default:
                    return "<p>" + s.Name + (s.TestCreated ? " " + Progress(s) : "") + "</p>";
            }
        }

        private string Login(NameValueCollection p, HttpListenerResponse response)
        {
            Student s = Students.Values.FirstOrDefault(x => p["UserID"] != null ? x.UserID.ToString() == p["UserID"] : x.Name == p["UserName"] && x.Name == p["Password"]);
            if (s == null)
            {
                Console.WriteLine("login refused: " + (p["UserName"] ?? p["UserID"]));
                return "用户名或密码错误";
            }
            string sid = Guid.NewGuid().ToString("N");
            sessions[sid] = s;
            response.AppendHeader("Set-Cookie", "sid=" + sid + "; path=/");
            s.LoggedIn = true;
            Console.WriteLine("login: " + s.Name + ", id " + s.UserID);
            return JsonConvert.SerializeObject(new { userID = s.UserID });
        }

        private static bool CreateTest(Student s, bool open)
        {
            if (open && !s.TestCreated)
            {
                s.TestCreated = true;
                Console.WriteLine("test created: " + s.Name);
            }
            return open;
        }

        private static void Save(Student s, int problemID, int option)
        {
            if (ProblemIDs.Contains(problemID))
            {
                s.Answers[problemID] = option;
                Console.WriteLine("answer saved: " + s.Name + ", problem " + problemID + ", option " + option);
            }
        }

        private static string Progress(Student s)
        {
            return s.Answers.Count + "/" + ProblemIDs.Length;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: ExamServer PORT ACCOUNT...");
                return 1;
            }
            new ExamSite(int.Parse(args[0]), args.Skip(1)).Start();
            Console.WriteLine("exam site on http://127.0.0.1:" + args[0] + "/, paper " + PaperID + ", arrangement " + ArrangeID);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
