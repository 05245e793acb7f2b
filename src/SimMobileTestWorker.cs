/*
 * Simulates students sitting an online exam against a web server, one worker per student,
 * exercising its login, exam-start and answer-saving endpoints. InitParam expands a first and last
 * user name into StudentNameList, and each worker claims the next name through GetNextUserName,
 * which shares curStudentIndex with GetNextUserID. StartSimTest walks the mobile handler sequence:
 * it logs in, picks the first current exam, creates the test, polls until StartTime, then keeps
 * saving random answers until EndTime passes. StartSimTestV1 follows the same course through the
 * StudentCenter pages instead. Paper, arrangement and user IDs live in thread-static fields, so
 * each worker thread keeps its own, while the name list, times and Interval are shared by all
 * workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nature.Common.Json;
using System.Threading;
using Nature.Common;

namespace SimPressN5.html
{
    /// <summary>
    /// Drives one simulated student per instance; the name list and the index are static, so every
    /// worker shares them, and each worker thread keeps its own Cur_* values.
    /// </summary>
    class SimMobileTestWorker
    {
        /// <summary>
        /// Base address of the server, set by InitParam. Every request URL is this string followed
        /// by a path.
        /// </summary>
        public static string Url = string.Empty;
        public static bool NoSaveAnswer { get; set; }

        /// <summary>
        /// ThreadStatic gives each thread its own copy. The initializer runs only on the thread
        /// that initializes the type, but other threads also start at 0 because that is the default
        /// for int.
        /// </summary>
        [ThreadStatic]
        public static int Cur_PaperID = 0;
        /// <summary>
        /// Set from the chosen exam's TestArrangeID and sent as arrangeID in later requests.
        /// </summary>
        [ThreadStatic]
        public static int Cur_TestArrangeID = 0;
        /// <summary>
        /// Read from the login reply's userID and sent in the LoadProblemList and saveAnswer
        /// requests.
        /// </summary>
        [ThreadStatic]
        public static int Cur_UserID = 0;
        /// <summary>
        /// Filled by InitParam, which replaces the list object rather than clearing it.
        /// GetNextUserName reads the names in order.
        /// </summary>
        public static List<string> StudentNameList = new List<string>();
        public static List<string> StudentPasswordList = new List<string>();
        /// <summary>
        /// Set when the type is first used. Unless it is reassigned, the wait loop in StartSimTest
        /// finds this time already passed and goes straight on to BeginExam.
        /// </summary>
        public static DateTime StartTime = DateTime.Now;
        //每隔N秒保存一次答案！
        public static int Interval = 5;
        /// <summary>
        /// 考试结束时间
        /// </summary>
        public static DateTime EndTime = DateTime.Now.AddMinutes(90);

        /// <summary>
        /// IDs handed out by GetNextUserID. That method and GetNextUserName advance the same
        /// curStudentIndex.
        /// </summary>
        public static List<int> Studentlist = new List<int>();
        public static int curStudentIndex = 0;
        public static Int32 GetNextUserID()
        {
            // Locking the list object keeps the increment and the read together among callers of
            // this method.
            lock (Studentlist)
            {
                // The index is advanced first, so the element read is the one it pointed at.
                curStudentIndex++;
                // With a list of three IDs, the calls return them in order and then -1 on every
                // later call, because the index keeps growing past Count.
                if (curStudentIndex <= Studentlist.Count)
                {
                    return Studentlist[curStudentIndex - 1];
                }
                return -1;
            }
        }

        public SimMobileTestWorker()
        {
        }

        /// <summary>
        /// Sets Url and builds the name range. Equal names give a one-entry list. Otherwise the
        /// names share a prefix and end in a number, and every number from the first to the last is
        /// formatted into a name.
        /// </summary>
        public static void InitParam(string url, string userName1, string userName2)
        {
            Url = url;
            StudentNameList = new List<string>();
            // Equals on strings is ordinal and case-sensitive, so names that differ only in case
            // take the range branch.
            if (userName1.Equals(userName2))
            {
                StudentNameList.Add(userName1);
            }
            else
            {
                string prefix = string.Empty;
                int number1 = 0;
                int number2 = 0;
                int numberLength = 0;
                // Grows the compared prefix one character at a time. The first length at which the
                // two names differ marks where the numeric part begins; when the first name is a
                // leading part of the last, its last character begins it.
                for (int i = 0; i < userName1.Length; i++)
                {
                    // userName2 must be at least i + 1 characters long here, or Substring throws
                    // ArgumentOutOfRangeException.
                    string s1 = userName1.Substring(0, i + 1);
                    string s2 = userName2.Substring(0, i + 1);
                    // The second test stops the scan at the last character even when the names
                    // still agree, so a name that is a leading part of the other still yields a
                    // split.
                    if (s1 == s2 && i < userName1.Length - 1)
                    {
                        continue;
                    }

                    // Example: "stu001" and "stu120" first differ at position 3, so prefix is
                    // "stu", numberLength is 3, number1 is 1 and number2 is 120. For "stu101" and
                    // "stu120" the prefix becomes "stu1" and the numbers are 01 and 20.
                    prefix = userName1.Substring(0, i);
                    // The width comes from the first name only. For "stu9" and "stu12" the prefix
                    // is "stu", the width is 1 and the numbers are 9 and 12, giving stu9, stu10,
                    // stu11 and stu12.
                    numberLength = userName1.Substring(i).Length;
                    // A suffix that isn't an integer makes Convert.ToInt32 throw FormatException,
                    // which reaches the caller because nothing here catches it.
                    number1 = Convert.ToInt32(userName1.Substring(i));
                    number2 = Convert.ToInt32(userName2.Substring(i));
                    break;
                }

                // If number1 is greater than number2, no names are added.
                for (int i = number1; i <= number2; i++)
                {
                    string numberFormat = "";
                    // A format of numberLength zeros pads each number to the width of the first
                    // name's suffix. With "000", 7 becomes "007", and a number wider than the
                    // format keeps all its digits.
                    for (int sc = 1; sc <= numberLength; sc++)
                    {
                        numberFormat += "0";
                    }
                    // Names are appended in ascending order, and GetNextUserName hands them out in
                    // that order.
                    StudentNameList.Add(prefix + i.ToString(numberFormat));
                }
            }
        }

        /// <summary>
        /// Runs one full exam session through the mobile handlers. Whenever any step throws, the
        /// outer loop restarts the whole sequence from login with the same user name and a fresh
        /// HttpHelper. It leaves when the exam finishes, or at once when no name is left or no exam
        /// is listed.
        /// </summary>
        public void StartSimTest()
        {
            string userName = GetNextUserName();
            // An empty name means every name is already taken, so this worker does nothing.
            if (string.IsNullOrEmpty(userName))
            {
                return;
            }
            while (true)
            {
                try
                {
                    // Seeding from a new Guid's hash gives each worker its own random sequence,
                    // even when many workers start at the same moment.
                    Random rdm = new Random(Guid.NewGuid().GetHashCode());
                    Console.WriteLine("考生" + userName + "开始登陆");
                    HttpHelper http = new HttpHelper();
                    Dictionary<string, string> post = new Dictionary<string, string>();
                    string api = Url + "/MobileExam/handler/reg.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "isOpenUserReg");
                    string result = http.Post(api, post);
                    // The short sleeps between calls pace the requests like a person using the
                    // app. No logic depends on them.
                    Thread.Sleep(50);

                    api = Url + "/CommonCmp/Data/_User.aspx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "CheckLogin");
                    post.Add("type", "app");
                    post.Add("userName", userName);
                    // The password sent is the user name itself, so each simulated account needs
                    // its password equal to its name.
                    post.Add("passWord", userName);
                    post.Add("device_uuid", "868144037552376");
                    post.Add("device_model", "MIX + 2S");
                    post.Add("appVersion", "v1.4.0");
                    result = http.Post(api, post);
                    JsonObject jobj1 = JsonTextParser.ParseText(result) as JsonObject;
                    // A reply that isn't a JSON object leaves jobj1 null, so this line throws and
                    // the catch block starts a retry.
                    Cur_UserID = Convert.ToInt32(jobj1.getAttribute("userID"));
                    Thread.Sleep(50);

                    api = Url + "/MobileExam/handler/index.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "init");
                    result = http.Post(api, post);
                    Thread.Sleep(1500);


                    api = Url + "/StudentCenter/Exam/Ajax/Paper.aspx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "GetCurrentExamList");
                    post.Add("platform", "mobile");
                    post.Add("paperName", "");
                    result = http.Post(api, post);
                    JsonObject obj = JsonTextParser.ParseText(result) as JsonObject;
                    var aObj = obj.getAttribute("data") as JsonArray;
                    // An empty exam list ends the worker without a retry, since return also leaves
                    // the outer loop.
                    if (aObj.Items.Count <= 0)
                    {
                        return;
                    }
                    // Only the first listed exam is taken.
                    JsonObject obj0 = aObj.Items[0] as JsonObject;
                    Cur_PaperID = Convert.ToInt32(obj0.getAttribute("PaperID"));
                    Cur_TestArrangeID = Convert.ToInt32(obj0.getAttribute("TestArrangeID"));
                    Thread.Sleep(1500);

                    api = Url + "/MobileExam/handler/exam-before.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "CreateTest");
                    post.Add("paperID", Cur_PaperID.ToString());
                    post.Add("arrangeID", Cur_TestArrangeID.ToString());
                    post.Add("userID", jobj1.getAttribute("userID").ToString());
                    result = http.Post(api, post);
                    Thread.Sleep(1500);


                    api = Url + "/MobileExam/handler/exam-before.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "LoadExamInfo");
                    result = http.Post(api, post);
                    Thread.Sleep(1000);

                    api = Url + "/MobileExam/handler/exam-before.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "validTestInfo");
                    result = http.Post(api, post);
                    Thread.Sleep(1000);


                    Console.WriteLine("考生" + userName + "等待开考");
                    Thread.Sleep(1000);
                    // Polls validTestInfo every 15 seconds until StartTime. The check runs before
                    // each poll, so a start time already in the past skips the loop entirely.
                    while (DateTime.Now < StartTime)
                    {
                        api = Url + "/MobileExam/handler/exam-before.ashx";
                        post = new Dictionary<string, string>();
                        post.Add("action", "validTestInfo");
                        result = http.Post(api, post);
                        // Because of this 15-second wait, BeginExam can go out up to about 15
                        // seconds after StartTime.
                        Thread.Sleep(15000);
                    }

                    api = Url + "/MobileExam/handler/exam-before.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "BeginExam");
                    result = http.Post(api, post);


                    Console.WriteLine("考生" + userName + "进入考试");

                    api = Url + "/MobileExam/handler/exam-main.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "getNotice");
                    result = http.Post(api, post);

                    api = Url + "/MobileExam/handler/exam-user.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "getUserDetails");
                    result = http.Post(api, post);

                    api = Url + "/MobileExam/handler/setting.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "getConfig");
                    post.Add("paperID", Cur_PaperID.ToString());
                    result = http.Post(api, post);

                    api = Url + "/MobileExam/handler/exam-main.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "LoadProblemList");
                    post.Add("pID", "0");
                    post.Add("paperID", Cur_PaperID.ToString());
                    post.Add("arrangeID", Cur_TestArrangeID.ToString());
                    post.Add("userID", Cur_UserID.ToString());
                    result = http.Post(api, post);

                    // The problem list is fetched once, and each pass of the loop below answers
                    // the same problems again.
                    JsonObject jo = JsonTextParser.ParseText(result) as JsonObject;
                    JsonArray joa = jo.getAttribute("data") as JsonArray;
                    int pID = 0;

                    Console.WriteLine("考生" + userName + ":LoadProblemList");
                    // Each pass answers every problem in the list, and EndTime is checked only
                    // after a full pass. The last pass can therefore run past EndTime by up to one
                    // full list of waits.
                    do
                    {
                        foreach (object o in joa.Items)
                        {
                            JsonObject jobj = o as JsonObject;

                            api = Url + "/MobileExam/handler/exam-main.ashx";
                            post = new Dictionary<string, string>();
                            post.Add("action", "saveAnswer");
                            post.Add("paperID", Cur_PaperID.ToString());
                            post.Add("arrangeID", Cur_TestArrangeID.ToString());
                            post.Add("userID", Cur_UserID.ToString());
                            post.Add("submitPaper", "false");

                            pID = Convert.ToInt32(jobj.getAttribute("pID"));
                            string curProgress = jobj.getAttribute("curProgress").ToString();

                            // subs arrives as a JSON string and is parsed again to count its
                            // entries. The answer is a random index in [0, count), and
                            // Random.Next(0) returns 0 when there are no entries.
                            string subs = jobj.getAttribute("subs").ToString();
                            JsonArray ja = JsonTextParser.ParseText(subs) as JsonArray;
                            string main = rdm.Next(ja.Count).ToString();
                            // Built by string concatenation: pID goes in as a bare number and main
                            // as a quoted string, while usedTime is fixed.
                            string answer = "[{\"problemID\":" + pID + ",\"main\":\"" + main + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                            post.Add("answer", answer);
                            result = http.Post(api, post);

                            Console.WriteLine(userName + "作答进度：" + curProgress + ",PaperID:" + Cur_PaperID + ",ArrangeID:" + Cur_TestArrangeID);
                            // With Interval 5 this is 2500 plus 0 to 4999 milliseconds. That gives
                            // 2.5 to just under 7.5 seconds between saves, averaging about
                            // Interval seconds.
                            int sleepVal = Interval * 500 + rdm.Next(Interval * 1000);
                            Thread.Sleep(sleepVal);
                        }

                        // Once EndTime has passed, one more saveAnswer goes out with choice "0"
                        // for the last pID answered, and then the loop ends.
                        if (DateTime.Now > EndTime)
                        {
                            api = Url + "/MobileExam/handler/exam-main.ashx";
                            post = new Dictionary<string, string>();
                            post.Add("action", "saveAnswer");
                            post.Add("submitPaper", "false");

                            string main = "0";
                            string answer = "[{\"problemID\":" + pID + ",\"main\":\"" + main + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                            post.Add("answer", answer);
                            result = http.Post(api, post);
                            Console.WriteLine(userName + "交卷");
                            break;
                        }

                    } while (true);

                    api = Url + "/MobileExam/handler/exam-main.ashx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "saveAnswer");
                    post.Add("submitPaper", "false");

                    Console.WriteLine("考试结束！");
                }
                catch (Exception ex)
                {
                    // Any exception in the sequence lands here. It is logged with the user name
                    // and stack trace, and after a random pause of 2.5 to 7.5 seconds the loop
                    // restarts from login.
                    Console.WriteLine("出错:" + ex.Message);
                    Logger.Log(Logger.LEVEL.ERROR, "[" + userName + "]StartSimTest出错", ex.Message + "\n" + ex.StackTrace);
                    Thread.Sleep(2500 + new Random(Guid.NewGuid().GetHashCode()).Next(5000));
                    continue;
                }
                // Reached only after the exam loop finishes without an exception.
                break;
            }
        }

        /// <summary>
        /// Runs the same session through the StudentCenter pages. Unlike StartSimTest it has no
        /// retry: any exception is logged and the worker ends.
        /// </summary>
        public void StartSimTestV1()
        {
            try
            {
                Random rdm = new Random(Guid.NewGuid().GetHashCode());
                string userName = GetNextUserName();
                Console.WriteLine("考生" + userName + "开始登陆");
                HttpHelper http = new HttpHelper();
                Dictionary<string, string> post = new Dictionary<string, string>();

                // Takes the name without its first character as a number, so "s12" gives 435 + 12
                // - 1 = 446. The remaining text must be an integer, or Convert throws.
                int loginUserID = 435 + Convert.ToInt32(userName.Substring(1)) - 1;
                string api = Url + "/StudentCenter/EnterFromClient.aspx?UserID=" + loginUserID + "&ExamClient=3.0.1";
                string result = http.Post(api, post);

                api = Url + "/StudentCenter/exam/Examlist.aspx";
                result = http.Get(api);

                api = Url + "/StudentCenter/PracticeAdmin/Data/LoadPracticeSetting.aspx";
                post = new Dictionary<string, string>();
                result = http.Post(api, post);

                api = Url + "/CommonCmp/Data/_User.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "getLoginUserInfo");
                post.Add("type", "practice");
                result = http.Post(api, post);
                JsonObject obj = (JsonObject)JsonTextParser.ParseText(result);
                // From here on the user ID comes from the server's getLoginUserInfo reply, not
                // from loginUserID.
                int userID = Convert.ToInt32(obj.getAttribute("userID"));

                api = Url + "/StudentCenter/CommonCmp/Data/_Navigator.aspx";
                post = new Dictionary<string, string>();
                result = http.Post(api, post);

                api = Url + "/CommonCmp/Data/_User.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "checkSingleLogin");
                result = http.Post(api, post);

                api = Url + "/StudentCenter/MyTest/Data/UnTestPaperList.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "getPaperList");
                result = http.Post(api, post);
                JsonObject obj2 = (JsonObject)JsonTextParser.ParseText(result);
                JsonArray arr = (JsonArray)obj2.getAttribute("data");
                // Takes the first unfinished paper. An empty list throws and ends the worker
                // through the catch block.
                JsonObject obj3 = (JsonObject)arr.Items[0];
                Cur_PaperID = Convert.ToInt32(obj3.getAttribute("paperID"));
                Cur_TestArrangeID = Convert.ToInt32(obj3.getAttribute("arrangeID"));


                api = Url + "/StudentCenter/Exam/SelectServer.aspx";
                post = new Dictionary<string, string>();
                post.Add("arrangeID", Cur_TestArrangeID.ToString());
                post.Add("paperID", Cur_PaperID.ToString());
                post.Add("userID", userID.ToString());
                result = http.Post(api, post);


                api = Url + "/StudentCenter/Exam/createtest.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "createTest");
                result = http.Post(api, post);
                // Repeats createTest every 5 seconds until the reply text contains "true". As long
                // as the reply says anything else, the worker keeps waiting.
                while (!result.Contains("true"))
                {
                    Thread.Sleep(5000);
                    result = http.Post(api, post);
                }

                Console.WriteLine("考生" + userID + "进入考试");

                api = Url + "/StudentCenter/Exam/beforeTest.aspx";
                result = http.Get(api);

                api = Url + "/StudentCenter/Exam/beforeTest.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "validTestInfo");
                result = http.Post(api, post);

                api = Url + "/StudentCenter/Exam/ShowProblem.aspx";
                result = http.Get(api);


                Console.WriteLine("考生" + userName + "开始答题");

                api = Url + "/StudentCenter/Exam/ajax/User.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "getUserDetails");
                result = http.Post(api, post);

                api = Url + "/StudentCenter/Exam/ajax/Paper.aspx";
                post = new Dictionary<string, string>();
                post.Add("action", "getNotice");
                result = http.Post(api, post);

                // Starting with pID 0 asks the server for its default problem. The reply's pID
                // then names the problem actually shown.
                int pID = 0;
                while (true)
                {
                    api = Url + "/StudentCenter/Exam/ajax/Problem.aspx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "getProblemDetails");
                    post.Add("arrangeID", Cur_TestArrangeID.ToString());
                    post.Add("index", string.Empty);
                    post.Add("pID", pID.ToString());
                    post.Add("paperID", Cur_PaperID.ToString());
                    post.Add("userID", userID.ToString());
                    result = http.Post(api, post);
                    if (String.IsNullOrEmpty(result))
                    {
                        Console.WriteLine("学生" + userName + "GetProblem(" + pID + ") 失败！");
                    }
                    JsonObject obj5 = (JsonObject)JsonTextParser.ParseText(result);
                    int preProblemID = Convert.ToInt32(obj5.getAttribute("preProblemID"));
                    int nextProblemID = Convert.ToInt32(obj5.getAttribute("nextProblemID"));
                    string strArray = (string)obj5.getAttribute("subs");
                    JsonArray arr1 = new JsonArray();
                    // subs is parsed only when it looks like a JSON array. Otherwise arr1 stays
                    // empty and the answer below becomes "0".
                    if (strArray.StartsWith("["))
                    {
                        arr1 = (JsonArray)JsonTextParser.ParseText(strArray);
                    }
                    string curProgress = (string)obj5.getAttribute("curProgress");
                    pID = Convert.ToInt32(obj5.getAttribute("pID"));


                    api = Url + "/StudentCenter/Exam/ajax/Problem.aspx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "getUserAnswer");
                    post.Add("arrangeID", Cur_TestArrangeID.ToString());
                    post.Add("index", string.Empty);
                    post.Add("pID", pID.ToString());
                    post.Add("paperID", Cur_PaperID.ToString());
                    post.Add("userID", userID.ToString());
                    result = http.Post(api, post);


                    // Pauses 2 to just under 4 seconds of simulated thinking before each save.
                    int waitTime = 2000 + rdm.Next(2000);
                    Thread.Sleep(waitTime);


                    api = Url + "/StudentCenter/Exam/ajax/Problem.aspx";
                    post = new Dictionary<string, string>();
                    post.Add("action", "saveAnswer");
                    string main = rdm.Next(arr1.Count).ToString();
                    string answer = "[{\"problemID\":" + pID + ",\"main\":\"" + main + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                    post.Add("answer", answer);
                    result = http.Post(api, post);
                    Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "回答试题(" + curProgress + ")" + pID);

                    // Once EndTime has passed, the paper is submitted: undone problems are
                    // counted, an empty answer is saved with submitPaper true, the after-test page
                    // is loaded and markPaper is requested.
                    if (DateTime.Now > EndTime)
                    {
                        api = Url + "/StudentCenter/Exam/ajax/Paper.aspx";
                        post = new Dictionary<string, string>();
                        post.Add("action", "countUnDoneProblems");
                        result = http.Post(api, post);

                        api = Url + "/StudentCenter/Exam/ajax/Problem.aspx";
                        post = new Dictionary<string, string>();
                        post.Add("action", "saveAnswer");
                        post.Add("answer", "[]");
                        post.Add("submitPaper", "true");
                        result = http.Post(api, post);

                        api = Url + "/StudentCenter/Exam/Aftertest.aspx";
                        result = http.Get(api);

                        api = Url + "/StudentCenter/Exam/ajax/Paper.aspx";
                        post = new Dictionary<string, string>();
                        post.Add("action", "markPaper");
                        result = http.Post(api, post);

                        Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "成功交卷！");
                        break;
                    }

                    // Follows nextProblemID through the paper. At the end (a value of zero or
                    // less) it waits 5 seconds and starts over from pID 0, so problems are
                    // answered again until EndTime.
                    if (nextProblemID > 0)
                    {
                        pID = nextProblemID;
                    }
                    else
                    {
                        pID = 0;
                        Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("出错:" + ex.Message);
                // Logged with an empty title, unlike the entry StartSimTest writes.
                Logger.Log(Logger.LEVEL.ERROR, "", ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hands out names in list order under a lock, so concurrent workers each get a different
        /// name. Returns an empty string once the list is used up, and that worker then ends.
        /// </summary>
        private string GetNextUserName()
        {
            // Locking the list object keeps the read and the increment together for concurrent
            // callers.
            lock (StudentNameList)
            {
                if (curStudentIndex < StudentNameList.Count)
                {
                    string userName = StudentNameList[curStudentIndex];
                    curStudentIndex++;
                    return userName;
                }
                return string.Empty;
            }
        }
    }
}
