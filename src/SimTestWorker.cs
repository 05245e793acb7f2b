/*
 * Simulates students sitting an online exam over HTTP. InitParam sets Url and expands a name range
 * into StudentNameList. Each StartSimTest or StartSimTestV1 call then takes the next name through
 * GetNextUserName, logs in, finds a paper and arrangement, and enters the exam. It then loops,
 * fetching a question and posting a random answer, and submits the paper once EndTime has passed.
 * The names, timing settings and curStudentIndex are static, so they must be set before workers
 * start, and every instance reads and advances the same cursor. GetNextUserID advances that same
 * cursor, but it reads from Studentlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nature.Common.Json;
using System.Text.RegularExpressions;

namespace SimPressN5.html
{
    /// <summary>
    /// Simulates students taking an online exam; all settings and the student cursor are static, so
    /// every worker instance shares them, and each worker thread keeps its own Cur_* values.
    /// </summary>
    class SimTestWorker
    {
        /// <summary>
        /// Request paths are appended to this with a leading slash, as in Url +
        /// "/StudentCenter/...".
        /// </summary>
        public static string Url = string.Empty; //训练中心Url
        /// <summary>
        /// ThreadStatic means the "= 0" initializer runs only on the thread that initializes the
        /// type, and every other thread starts from the default 0. Each worker thread therefore
        /// sees only the ids it scraped itself.
        /// </summary>
        [ThreadStatic]
        public static int Cur_PaperID = 0;
        [ThreadStatic]
        public static int Cur_TestArrangeID = 0;
        public static List<string> StudentNameList = new List<string>();            //模拟考生用户列表
        public static List<string> StudentPasswordList = new List<string>();        //模拟考生密码列表
        /// <summary>
        /// This is read once when the type is initialized, and callers may overwrite it. Workers
        /// poll until the clock passes it before they ask to enter the exam.
        /// </summary>
        public static DateTime StartTime = DateTime.Now;//进入考试的日期和时间
        /// <summary>
        /// The pause between answers in StartSimTest is Interval * 500 + Random.Next(Interval *
        /// 1000) ms. With 5 that gives 2500 to 7499 ms, which is roughly half to one and a half
        /// times Interval in seconds.
        /// </summary>
        public static int Interval = 5;   //答题间隔

        /// <summary>
        /// This list is read only by GetNextUserID, which also uses it as its lock object.
        /// </summary>
        public static List<int> Studentlist = new List<int>();

        /// <summary>
        /// When true, StartSimTest still fetches questions and makes the periodic side requests,
        /// but it posts no saveAnswer. StartSimTestV1 ignores this flag.
        /// </summary>
        public static bool NoSaveAnswer { get; set; }

        /// <summary>
        /// Returns the next id from Studentlist, or -1 once the list is used up, under a lock on
        /// Studentlist.
        /// </summary>
        public static int GetNextUserID()
        {
            lock (Studentlist)
            {
                // The cursor is incremented before the bounds check, so the element returned is at
                // index cursor - 1. With a count of 2 the calls return [0], then [1], then -1. The
                // cursor keeps growing on every later call.
                curStudentIndex++;
                if (curStudentIndex <= Studentlist.Count)
                {
                    return Studentlist[curStudentIndex - 1];
                }
                else
                {
                    return -1;
                }
            }
        }
        public SimTestWorker()
        {

        }

        /// <summary>
        /// Defaults to 90 minutes after type initialization. The answer loops check it only after
        /// each question, so submission happens on the first pass that ends after this moment.
        /// </summary>
        public static DateTime EndTime = DateTime.Now.AddMinutes(90);//结束考试的日期和时间

        /// <summary>
        /// Replaces StudentNameList with a new list and leaves curStudentIndex untouched. Names are
        /// therefore handed out from wherever the cursor already stands.
        /// </summary>
        public static void InitParam(string url, string userName1, string userName2)//考生区间:username1~username2
        {
            Url = url;
            StudentNameList = new List<string>();
            // The comparison is ordinal and case-sensitive. Two equal names give a one-entry list
            // without any numeric parsing.
            if (userName1.Equals(userName2))
            {
                StudentNameList.Add(userName1);
            }
            else
            {
                string strPrefix = string.Empty;
                int iBegin = 0;
                int iEnd = 0;
                int iLength = 0;
                // Finds the first differing character. For "s0001" and "s0120" that is index 2, so
                // the prefix is "s0", the width is 3, and the numbers run 1..120. If userName1 is a
                // leading part of userName2, its last character starts the number. The part after
                // the prefix must parse as an integer, and userName2 must be at least as long as
                // userName1.
                for (var i = 0; i < userName1.Length; i++)
                {
                    if (userName1.Substring(0, i + 1) == userName2.Substring(0, i + 1) && i < userName1.Length - 1)
                    {
                        continue;
                    }
                    else
                    {
                        strPrefix = userName1.Substring(0, i);
                        iLength = userName1.Substring(i).Length;
                        iBegin = Convert.ToInt32(userName1.Substring(i));
                        iEnd = Convert.ToInt32(userName2.Substring(i));
                        break;
                    }
                }
                // If iBegin is greater than iEnd, this loop adds nothing and the list stays empty.
                for (var i = iBegin; i <= iEnd; i++)
                {
                    var strnum = string.Empty;
                    // Builds a custom format of iLength zeros. For a width of 3 the format is
                    // "000", so 1 becomes "001". A number wider than the format, such as 1234, is
                    // printed in full.
                    for (var j = 1; j <= iLength; j++)
                    {
                        strnum += "0";
                    }
                    StudentNameList.Add(strPrefix + i.ToString(strnum));
                }
            }

        }

        /// <summary>
        /// Takes one name for the whole run. Each exception sends the same name back to the login
        /// step after a random pause. The loop ends only through a return: when a question response
        /// does not start with "{", or after the paper is submitted.
        /// </summary>
        public void StartSimTest()
        {
            string strUserName = GetNextUserName();
            if (string.IsNullOrEmpty(strUserName))
            {
                return;
            }
            while (true)
            {
                try
                {
                    // A new Random on each attempt, seeded apart from the other workers' so they
                    // draw different answers and delays.
                    Random rn = new Random(Guid.NewGuid().GetHashCode());
                    Console.WriteLine("考生" + strUserName + "开始登陆");
                    // A new HttpHelper is created for each attempt, and every request in that
                    // attempt goes through it.
                    HttpHelper httpHelper = new HttpHelper();
                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                    // Logs in with an empty form, passing the student name as both UserName and
                    // Password in the query string.
                    string retmsg = httpHelper.Post(Url + "/StudentCenter/EnterFromClient.aspx?UserName=" + strUserName + "&Password=" + strUserName + "&ExamClient=3.0.5", postdata);//考生登陆
                    System.Threading.Thread.Sleep(50);
                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "getLoginUserInfo");
                    postdata.Add("type", "practice");
                    // The login user's numeric id comes from the userID attribute of the JSON
                    // response. Later requests send it as userID.
                    retmsg = httpHelper.Post(Url + "/CommonCmp/Data/_User.aspx", postdata);
                    JsonObject obj = (JsonObject)JsonTextParser.ParseText(retmsg);
                    int userId = Convert.ToInt32(obj.getAttribute("userID"));

                    System.Threading.Thread.Sleep(50);
                    // A random number is appended to the query so that each request URL differs.
                    retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/Examlist.aspx?" + new Random().NextDouble());//刷新试题列表
                    // Takes the first StartExam(...) call in the exam list page. For
                    // "StartExam(12,34)" the paper id is 12 and the arrangement id is 34.
                    string sPattern = "StartExam\\((?<paperid>[\\d]+),(?<arrangeid>[\\d]+)\\)";

                    Match pMatch = Regex.Match(retmsg, sPattern);
                    // If the pattern does not match, the group value is empty and Convert.ToInt32
                    // throws FormatException. The catch then restarts the attempt from login.
                    Cur_PaperID = Convert.ToInt32(pMatch.Groups["paperid"].Value);
                    Cur_TestArrangeID = Convert.ToInt32(pMatch.Groups["arrangeid"].Value);
                    System.Threading.Thread.Sleep(1000);
                    // Polls every 2 s until StartTime. If StartTime has already passed, the loop
                    // is skipped.
                    while (DateTime.Now < StartTime)
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                    postdata = new Dictionary<string, string>();
                    postdata.Add("arrangeID", Cur_TestArrangeID.ToString());
                    postdata.Add("paperid", Cur_PaperID.ToString());
                    postdata.Add("userID", userId.ToString());

                    // Selects the exam server with the arrangement, paper and user ids gathered
                    // above. The response is not examined.
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/SelectServer.aspx", postdata);
                    System.Threading.Thread.Sleep(500);

                    //进入考试确认
                    retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/createtest.aspx");
                    System.Threading.Thread.Sleep(2000);
                  
                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "createTest");
                   
                // Polls createTest once a second until the response text contains "true" anywhere.
                // There is no limit on the number of tries.
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                    while(!retmsg.Contains("true"))
                    {
                        System.Threading.Thread.Sleep(1000);
                        retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                    }
                    Console.WriteLine("考生" + userId + "进入考试");


                    // Steps through beforeTest, BeginTest, validTestInfo and ShowProblem in that
                    // order. Their responses are overwritten without being examined.
                    retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/beforeTest.aspx");
                    System.Threading.Thread.Sleep(500);
                    retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/BeginTest.aspx");
                    System.Threading.Thread.Sleep(500);

                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "validTestInfo");
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                    retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/ShowProblem.aspx");
                    Console.WriteLine("考生" + strUserName + "开始答题");


                    #region 获取考生信息

                    ////获取考生信息
                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "getUserDetails");
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/User.aspx", postdata);
                    ////获取考试中使用到的公告内容
                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "getNotice");
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);

                    #endregion

                    // Starts at 0 for the first request. After each fetch it takes the pID the
                    // server reports, and that id is what the answer is saved against.
                    int nextpID = 0;
                    // Counts passes through the question loop and decides which side requests go
                    // out on a pass.
                    int num = 0;
                    while (true)
                    {
             

                        #region 读取试题

                        postdata = new Dictionary<string, string>();
                        postdata.Add("action", "getProblemDetails");
                        postdata.Add("arrangeID", Cur_TestArrangeID.ToString());
                        postdata.Add("index", String.Empty);
                        postdata.Add("pID", nextpID.ToString());
                        postdata.Add("paperID", Cur_PaperID.ToString());
                        postdata.Add("userID", userId.ToString());
                        retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                        // An empty or null response is only logged here. The check below then
                        // decides what happens next.
                        if (string.IsNullOrEmpty(retmsg))
                        {
                            Console.WriteLine("学生" + strUserName + "GetProblem(" + nextpID + ") 失败！");
                        }
                        // An empty string fails this test, so the method returns and the worker
                        // ends. A null response throws NullReferenceException instead, which the
                        // catch turns into a retry from login.
                        if (!retmsg.StartsWith("{"))
                        {
                            Console.WriteLine("出错:" + retmsg);
                            return;
                        }
                        JsonObject jobj = (JsonObject)JsonTextParser.ParseText(retmsg);
                        int prepID = Convert.ToInt32(jobj.getAttribute("preProblemID"));
                        int Next = Convert.ToInt32(jobj.getAttribute("nextProblemID"));
                        // When subs is a JSON array in string form it is parsed, and its item
                        // count bounds the random answer. Otherwise jarr stays empty.
                        string subs = (string)jobj.getAttribute("subs");
                        JsonArray jarr = new JsonArray();
                        if (subs.StartsWith("["))
                        {
                            jarr = (JsonArray)JsonTextParser.ParseText(subs);
                        }
                        string progress = (string)jobj.getAttribute("curProgress");
                        nextpID = Convert.ToInt32(jobj.getAttribute("pID"));

                        // Pass 0 sends all three side requests, because 0 is divisible by 2, 5 and
                        // 7. After that getNotice goes every 2nd pass, switchProblemList every 5th
                        // and checkAnswer every 7th. Pass 10 sends getNotice and
                        // switchProblemList.
                        if (num % 2 == 0)
                        {
                            System.Threading.Thread.Sleep(500);
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "getNotice");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                        }
                        if (num % 5 == 0)
                        {
                            System.Threading.Thread.Sleep(500);
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "switchProblemList");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                        }
                        if (num % 7 == 0)
                        {
                            System.Threading.Thread.Sleep(500);
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "checkAnswer");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                        }

                        // Uses the Interval formula. With Interval 5 this pause lies between 2500
                        // and 7499 ms.
                        int interval = Interval * 500 + rn.Next(Interval * 1000);
                        System.Threading.Thread.Sleep(interval);
                        if (!NoSaveAnswer)
                        {
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "saveAnswer");
                            // Random.Next(n) returns 0 to n-1. With four sub-items the answer is
                            // "0" to "3", and with an empty jarr it is always "0". The other
                            // fields of the answer JSON are fixed.
                            string str1 = rn.Next(jarr.Count).ToString();
                            string strjson = "[{\"problemID\":" + nextpID + ",\"main\":\"" + str1 + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                            postdata.Add("answer", strjson);
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                            Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + strUserName + "回答试题(" + progress + ")" + nextpID);
                        }
                        // The counter advances whether or not an answer was saved.
                        num++;
                        // Checked after each question. Past EndTime the worker makes the
                        // submission requests and then stops.
                        if (DateTime.Now > EndTime)
                        {
                            #region 交卷

                            // The submission sequence is: count undone problems, save an empty
                            // answer with submitPaper=true, load Aftertest, then markPaper. All
                            // the responses are ignored.
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "countUnDoneProblems");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "saveAnswer");
                            postdata.Add("answer", "[]");
                            postdata.Add("submitPaper", "true");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                            retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/Aftertest.aspx");
                            postdata = new Dictionary<string, string>();
                            postdata.Add("action", "markPaper");
                            retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                            Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + strUserName + "成功交卷！");

                            // Blocks this thread on console input after submitting, then ends this
                            // student's worker.
                            Console.ReadLine();
                            return;

                            #endregion
                        }
                        // Follows nextProblemID while it is positive. Otherwise the walk restarts
                        // from pID 0 after one more Interval-based pause, so questions keep being
                        // answered until EndTime.
                        if (Next > 0)
                        {
                            nextpID = Next;
                        }
                        else
                        {
                            nextpID = 0;
                            interval = Interval * 500 + rn.Next(Interval * 1000);
                            System.Threading.Thread.Sleep(interval);
                        }

                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged, then the thread sleeps 2500 to 7499 ms before the outer
                    // loop logs the same student in again with a fresh HttpHelper.
                    Console.WriteLine("出错:" + ex.Message);
                    Nature.Common.Logger.Log(Nature.Common.Logger.LEVEL.ERROR, "[" + strUserName + "]StartSimTest出错", ex.Message + "\n" + ex.StackTrace);
                    System.Threading.Thread.Sleep(2500 + new Random(Guid.NewGuid().GetHashCode()).Next(5000));
                }

            }
        }

        /// <summary>
        /// Runs one session with no retry: any exception is logged and the method returns. The
        /// delays are fixed rather than based on Interval, and every question is answered
        /// regardless of NoSaveAnswer.
        /// </summary>
        public void StartSimTestV1()
        {

            try
            {
                Random rn = new Random(Guid.NewGuid().GetHashCode());
                // There is no empty check here. An empty name makes Substring(1) throw, and the
                // catch ends the method.
                string strUserName = GetNextUserName();
                Console.WriteLine("考生" + strUserName + "开始登陆");
                HttpHelper httpHelper = new HttpHelper();
                Dictionary<string, string> postdata = new Dictionary<string, string>();

                // Requires a name made of one leading character followed by an integer. For "s12"
                // the id is 435 + 12 - 1 = 446.
                int loginUserID = 435 + Convert.ToInt32(strUserName.Substring(1)) - 1;
                // Logs in by that UserID alone, with no name or password in the query.
                string retmsg = httpHelper.Post(Url + "/StudentCenter/EnterFromClient.aspx?UserID=" + loginUserID + "&ExamClient=3.0.1", postdata);//考生登陆

                retmsg = httpHelper.Get(Url + "/StudentCenter/exam/Examlist.aspx");//刷新试题列表

                postdata = new Dictionary<string, string>();
                retmsg = httpHelper.Post(Url + "/StudentCenter/PracticeAdmin/Data/LoadPracticeSetting.aspx", postdata);
                postdata = new Dictionary<string, string>();

                postdata.Add("action", "getLoginUserInfo");
                postdata.Add("type", "practice");
                retmsg = httpHelper.Post(Url + "/CommonCmp/Data/_User.aspx", postdata);
                JsonObject obj = (JsonObject)JsonTextParser.ParseText(retmsg);
                int userId = Convert.ToInt32(obj.getAttribute("userID"));

                postdata = new Dictionary<string, string>();
                retmsg = httpHelper.Post(Url + "/StudentCenter/CommonCmp/Data/_Navigator.aspx", postdata);

                postdata = new Dictionary<string, string>();
                postdata.Add("action", "checkSingleLogin");
                retmsg = httpHelper.Post(Url + "/CommonCmp/Data/_User.aspx", postdata);


                postdata = new Dictionary<string, string>();
                postdata.Add("action", "getPaperList");
                retmsg = httpHelper.Post(Url + "/StudentCenter/MyTest/Data/UnTestPaperList.aspx", postdata);

                // Uses the first entry of the data array of unstarted papers. An empty list fails
                // here and ends the method through the catch.
                JsonObject arrObj = (JsonObject)JsonTextParser.ParseText(retmsg);
                JsonArray arrList = (JsonArray)arrObj.getAttribute("data");
                JsonObject obj1 = (JsonObject)arrList.Items[0];
                Cur_PaperID = Convert.ToInt32(obj1.getAttribute("paperID"));
                Cur_TestArrangeID = Convert.ToInt32(obj1.getAttribute("arrangeID"));

                ////选择服务器
                postdata = new Dictionary<string, string>();
                postdata.Add("arrangeID", Cur_TestArrangeID.ToString());
                postdata.Add("paperID", Cur_PaperID.ToString());
                postdata.Add("userID", userId.ToString());
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/SelectServer.aspx", postdata);

                //进入考试确认
                postdata = new Dictionary<string, string>();
                postdata.Add("action", "createTest");
                // Polls createtest.aspx every 5 s until the response contains "true", with no
                // limit.
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/createtest.aspx", postdata);
                while(!retmsg.Contains("true"))
                {
                    System.Threading.Thread.Sleep(5000);  
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/createtest.aspx", postdata);
                }
                Console.WriteLine("考生" + userId + "进入考试");


                retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/beforeTest.aspx");

                postdata = new Dictionary<string, string>();
                postdata.Add("action", "validTestInfo");
                // Here validTestInfo is posted to beforeTest.aspx, while StartSimTest posts it to
                // ajax/Paper.aspx.
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/beforeTest.aspx", postdata);


                ////开始答题
                retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/ShowProblem.aspx");

                Console.WriteLine("考生" + strUserName + "开始答题");




                #region 获取考生信息

                postdata = new Dictionary<string, string>();
                postdata.Add("action", "getUserDetails");
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/User.aspx", postdata);
                postdata = new Dictionary<string, string>();
                postdata.Add("action", "getNotice");
                retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);

                #endregion

                int nextpID = 0;
                while (true)
                {
                    #region 获取试题附加信息

                    //读取试题
                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "getProblemDetails");
                    postdata.Add("arrangeID", Cur_TestArrangeID.ToString());
                    postdata.Add("index", String.Empty);
                    postdata.Add("pID", nextpID.ToString());
                    postdata.Add("paperID", Cur_PaperID.ToString());
                    postdata.Add("userID", userId.ToString());
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                    if (String.IsNullOrEmpty(retmsg))
                    {
                        Console.WriteLine("学生" + strUserName + "GetProblem(" + nextpID + ") 失败！");
                    }
                    JsonObject jobj = (JsonObject)JsonTextParser.ParseText(retmsg);
                    int prepID = Convert.ToInt32(jobj.getAttribute("preProblemID"));
                    int Next = Convert.ToInt32(jobj.getAttribute("nextProblemID"));
                    string subs = (string)jobj.getAttribute("subs");
                    JsonArray jarr = new JsonArray();
                    if (subs.StartsWith("["))
                    {
                        jarr = (JsonArray)JsonTextParser.ParseText(subs);
                    }
                    string progress = (string)jobj.getAttribute("curProgress");
                    nextpID = Convert.ToInt32(jobj.getAttribute("pID"));

                    //获取考生答题状态
                    postdata = new Dictionary<string, string>();
                    // Requests the saved answer for the current question. The response is replaced
                    // by the next request without being read.
                    postdata.Add("action", "getUserAnswer");
                    postdata.Add("arrangeID", Cur_TestArrangeID.ToString());
                    postdata.Add("index", String.Empty);
                    postdata.Add("pID", nextpID.ToString());
                    postdata.Add("paperID", Cur_PaperID.ToString());
                    postdata.Add("userID", userId.ToString());
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);

                    // A fixed pause of 2000 to 3999 ms that does not depend on Interval.
                    int interval = 2000 + rn.Next(2000);
                    System.Threading.Thread.Sleep(interval);
                    #endregion
                    #region 回答试题

                    postdata = new Dictionary<string, string>();
                    postdata.Add("action", "saveAnswer");
                    // Picks the answer index in the same way as StartSimTest, so an empty subs
                    // list always gives "0".
                    string str1 = rn.Next(jarr.Count).ToString();
                    string strjson = "[{\"problemID\":" + nextpID + ",\"main\":\"" + str1 + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                    postdata.Add("answer", strjson);
                    retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                    Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + strUserName + "回答试题(" + progress + ")" + nextpID);


                    #endregion

                    #region 交卷

                    // After EndTime the paper is submitted once and the walk ends.
                    if (DateTime.Now > EndTime)
                    {
                        postdata = new Dictionary<string, string>();
                        postdata.Add("action", "countUnDoneProblems");
                        retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                        postdata = new Dictionary<string, string>();
                        postdata.Add("action", "saveAnswer");
                        postdata.Add("answer", "[]");
                        postdata.Add("submitPaper", "true");
                        retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", postdata);
                        retmsg = httpHelper.Get(Url + "/StudentCenter/Exam/Aftertest.aspx");
                        postdata = new Dictionary<string, string>();
                        postdata.Add("action", "markPaper");
                        retmsg = httpHelper.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", postdata);
                        Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + strUserName + "成功交卷！");
                        break;
                    }
                    

                    #endregion




                    if (Next > 0)
                    {
                        nextpID = Next;
                    }
                    else
                    {
                        nextpID = 0;
                        // At the end of the chain it waits 5 s, then starts again from pID 0.
                        System.Threading.Thread.Sleep(5000);
                    }
                }

            }
            catch (Exception ex)
            {
                // No retry follows, so this student's session ends here.
                Console.WriteLine("出错:" + ex.Message);
                Nature.Common.Logger.Log(Nature.Common.Logger.LEVEL.ERROR, "", ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hands out names in order under the list lock; returns an empty string once every name is
        /// used, and the worker then ends.
        /// </summary>
        private string GetNextUserName()
        {

            lock (StudentNameList)
            {
                // Reads and advances curStudentIndex, the same static counter that GetNextUserID
                // increments.
                if (curStudentIndex < StudentNameList.Count)
                {
                    string re = StudentNameList[curStudentIndex];
                    curStudentIndex++;
                    return re;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Shared by every instance and thread. Access to it is guarded only by the lock of the
        /// method that touches it.
        /// </summary>
        public static int curStudentIndex = 0;
    }
}
