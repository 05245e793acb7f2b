/*
 * Drives simulated exam candidates through a web exam over HTTP, with one candidate for each
 * worker call. InitParam sets the base URL and expands a pair of user names into the shared name
 * list. StartSimTest and StartSimTestV1 each take the next name under a lock and log in. They read
 * the paper and arrangement IDs, create the test, then loop: fetch a problem, pause a random time,
 * save a random answer, and submit the paper once EndTime has passed. Settings and name lists are
 * static and shared by every worker; only the paper and arrangement IDs are kept per thread.
 */
using HtmlAgilityPack;
using Nature.Common;
using Nature.Common.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SimPressN5.html
{
    /// <summary>
    /// Instances hold no state of their own: every setting, list and index is static, so all
    /// workers in the process share them.
    /// </summary>
    class SimTestWorker2
    {

        /// <summary>
        /// When true, the answer loop still fetches and walks the problems and still submits at
        /// EndTime, but posts no saveAnswer for each problem.
        /// </summary>
        public static bool NoSaveAnswer { get; set; }

        /// <summary>
        /// Advances the shared index and returns the slot it pointed at. Returns -1 once the list is
        /// exhausted.
        /// </summary>
        public static int GetNextUserID()
        {
           
            lock (Studentlist)
            {
                curStudentIndex++;
                // The index is raised before the check, so it counts the slots handed out. With
                // two entries, the first call moves 0 to 1 and returns entry 0, and the third call
                // moves 2 to 3 and gets -1.
                if (curStudentIndex <= Studentlist.Count)
                    return Studentlist[curStudentIndex - 1];
                else
                    return -1;
            }
        }

        /// <summary>
        /// Base address put in front of every request path below; InitParam sets it.
        /// </summary>
        public static string Url=string.Empty;
        /// <summary>
        /// Each worker thread keeps the paper and arrangement it scraped in its own copy.
        /// </summary>
        [ThreadStatic]
        public static  int Cur_PaperID=0;
        [ThreadStatic]
        public static int Cur_TestArrangeID = 0;
        /// <summary>
        /// Names handed out by GetNextUserName; InitParam replaces this list with a new one.
        /// </summary>
        public static List<string> StudentNameList=new List<string>();//全局考生列表
        public static List<string> StudentPasswordList = new List<string>();
        /// <summary>
        /// Set when the type is first used, so unless it is changed, the wait before the test ends
        /// at once.
        /// </summary>
        public static DateTime StartTime = DateTime.Now;//考试开始时间
        /// <summary>
        /// The pause between answers is derived from this: Interval * 500 ms plus a random 0 to
        /// Interval * 1000 ms.
        /// </summary>
        public static int Interval = 5;//答题时间间隔
        /// <summary>
        /// Checked after each problem is handled; once passed, the worker submits the paper and
        /// stops.
        /// </summary>
        public static DateTime EndTime = DateTime.Now.AddMinutes(90);//考试结束时间

        /// <summary>
        /// Read only by GetNextUserID; the name list used by the workers is StudentNameList.
        /// </summary>
        public static List<int> Studentlist = new List<int>();//全局考生列表
        /// <summary>
        /// Both GetNextUserID and GetNextUserName advance this one index.
        /// </summary>
        public static int curStudentIndex = 0;


        /// <summary>
        /// Must run before workers start, because it supplies the Url and the names they draw. If
        /// the numeric parts are out of order, such as 300 before 11, the range loop adds nothing
        /// and the list stays empty.
        /// </summary>
        public static  void InitParam(string url,  string userName1, string userName2)
        {
            Url = url;
            StudentNameList = new List<string>();
            // Equal names give a list with that one candidate and skip the range split.
            if (userName1.Equals(userName2))
            {
                StudentNameList.Add(userName1);
            }
            else
            {
                string tmpUserNamePrefix = string.Empty;//考场号
                int posNo1 = 0;//考试学生序号1
                int posNo2 = 0;//考试学生序号2
                int numberLength = 0;//编号数字长度

                //test08011~test08300
                for (int i = 0; i < userName1.Length; i++)
                {
                    // The first index where the two names differ splits them. For test08011 and
                    // test08300 that is index 6, giving prefix "test08", width 3 and the range
                    // 11..300. If userName1 is a leading part of userName2, its last index splits.
                    if (userName1.Substring(0, i + 1) != userName2.Substring(0, i + 1) || i == userName1.Length - 1)
                    {
                        tmpUserNamePrefix = userName1.Substring(0, i);
                        numberLength = userName1.Substring(i).Length;
                        // Convert.ToInt32 throws a FormatException if the split-off part is not
                        // all digits.
                        posNo1 = Convert.ToInt32(userName1.Substring(i));
                        posNo2 = Convert.ToInt32(userName2.Substring(i));
                        break;
                    }
                }
                // Both ends are inclusive, so test08011 to test08300 yields 290 names.
                for (int j = posNo1; j <= posNo2; j++)
                {
                    string numberFormat = "";
                    // Builds a format of numberLength zeros, for example "000" for width 3, so
                    // that ToString pads with leading zeros.
                    for(int q=1;q<=numberLength;q++)
                    { numberFormat += "0"; }
                    // With format "000", 11 becomes "011" and 300 stays "300"; a number with more
                    // digits than the width prints in full.
                    StudentNameList.Add(tmpUserNamePrefix+j.ToString(numberFormat));
                }
            }
        }



        /// <summary>
        /// Runs one candidate from log-in to submission. Any exception in the sequence is logged,
        /// followed by a random pause, and then the whole sequence starts again from log-in.
        /// </summary>
        public void StartSimTest()
        {
            // Taken once outside the retry loop, so a retry after an error logs the same candidate
            // in again rather than consuming a new name; with no name left the worker ends.
            string userName = GetNextUserName();
            if (string.IsNullOrEmpty(userName))
            {
                // No name is left, so this worker does nothing.
                return;
            }
            while (true)
            {
                try
                {

                // Seeding from a new Guid's hash gives each worker its own random sequence for
                // pauses and answers, instead of a seed taken from the clock.
                System.Random ra = new Random(Guid.NewGuid().GetHashCode());

                Console.WriteLine("考生" + userName + "开始登陆");
                // One helper carries every request of this attempt; a retry after an error builds
                // a new one and logs in again.
                HttpHelper http = new HttpHelper();
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                //将考生登陆考试系统
                // The user name is also sent as the password.
                string html = http.Post(Url + "/StudentCenter/EnterFromClient.aspx?UserName=" + userName + "&Password=" + userName+"&ExamClient=3.0.5", parameters);
                System.Threading.Thread.Sleep(50);

                //GetUsetInfo
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getLoginUserInfo");
                parameters.Add("type", "practice");
                html = http.Post(Url + "/CommonCmp/Data/_User.aspx", parameters);
                // The reply must be a JSON object; anything else fails the cast, and the catch
                // block retries.
                JsonObject json = (JsonObject)JsonTextParser.ParseText(html);
                int userID = Convert.ToInt32(json.getAttribute("userID"));

                System.Threading.Thread.Sleep(50);

                //获取当前考生待考列表

                html = http.Get(Url + "/StudentCenter/Exam/Examlist.aspx?" + new Random().NextDouble());

                // Takes the first StartExam(paperid,arrangeid) call found in the exam list page.
                // If there is no match, the group values are empty and Convert.ToInt32 throws,
                // which leads to a retry.
                string re = @"StartExam\((?<paperid>[\d]+),(?<arrangeid>[\d]+)\)";
                Match m = Regex.Match(html, re);

              Cur_PaperID =Convert.ToInt32(m.Groups["paperid"].Value);
              Cur_TestArrangeID = Convert.ToInt32(m.Groups["arrangeid"].Value);
                System.Threading.Thread.Sleep(1000);

                //等待

                while (DateTime.Now < StartTime)
                {
                    System.Threading.Thread.Sleep(2000);
                }

                //Setuserparamters
                parameters = new Dictionary<string, string>();
                parameters.Add("arrangeID", Cur_TestArrangeID.ToString());
                parameters.Add("paperid", Cur_PaperID.ToString());
                parameters.Add("userID", userID.ToString());
                html = http.Post(Url + "/StudentCenter/Exam/SelectServer.aspx", parameters);
                System.Threading.Thread.Sleep(500);

                html = http.Get(Url + "/StudentCenter/Exam/createtest.aspx");

                //Createtest
                System.Threading.Thread.Sleep(2000);
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "createTest");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);
                // Polls createTest once a second until the reply contains "true", with no limit on
                // attempts.
                while (!html.Contains("true"))
                {
                    System.Threading.Thread.Sleep(1000);
                    html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);
                }

                Console.WriteLine("考生" + userID + "进入考试");

                html = http.Get(Url + "/StudentCenter/Exam/beforeTest.aspx");
                System.Threading.Thread.Sleep(500);

                html = http.Get(Url + "/StudentCenter/Exam/BeginTest.aspx");
                System.Threading.Thread.Sleep(500);

                parameters = new Dictionary<string, string>();
                parameters.Add("action", "validTestInfo");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);

                html = http.Get(Url + "/StudentCenter/Exam/ShowProblem.aspx");

                Console.WriteLine("考生" + userName + "开始答题");

                //获取UserDetail
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getUserDetails");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/User.aspx", parameters);

                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getNotice");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);

                //开始考试
                int curProblemID = 0;
                // Counts handled problems; the modulo checks below use it to space out the extra
                // requests.
                int prohandletimes = 0;

                while (true)
                {

                    // Each pass asks for the problem curProblemID. The first pass sends 0, and
                    // later passes send the next problem ID or 0 again.
                    parameters = new Dictionary<string, string>();
                    parameters.Add("action", "getProblemDetails");
                    parameters.Add("arrangeID", Cur_TestArrangeID.ToString());
                    parameters.Add("index", string.Empty);
                    parameters.Add("pID", curProblemID.ToString());
                    parameters.Add("paperID", Cur_PaperID.ToString());
                    parameters.Add("userID", userID.ToString());
                    //Getproblem
                    html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);
                    // An empty reply is only logged here; the StartsWith check below then fails on
                    // it and ends the worker.
                    if (string.IsNullOrEmpty(html))
                    {
                        Console.WriteLine("学生" + userName + "GetProblem(" + curProblemID + ") 失败！");
                    }
                    // A reply that is not a JSON object ends the worker outright, without the
                    // retry the catch block gives.
                    if (!html.StartsWith("{"))
                    {
                        Console.WriteLine("出错:" + html);
                        return;
                    }

                    JsonObject problemObj = (JsonObject)JsonTextParser.ParseText(html);
                    int preProblemId = Convert.ToInt32(problemObj.getAttribute("preProblemID"));//上一题
                    int nextProblemId = Convert.ToInt32(problemObj.getAttribute("nextProblemID"));//下一题
                    string subs = (string)problemObj.getAttribute("subs");
                    JsonArray arr = new JsonArray();
                    // subs arrives as a string. When it holds a JSON array, its entry count sets
                    // the answer range; otherwise the array stays empty.
                    if (subs.StartsWith("["))
                        arr = (JsonArray)JsonTextParser.ParseText(subs);
                    string curProgress =(string)problemObj.getAttribute("curProgress");


                    // From here on, the ID the server reports is used, so the saved answer names
                    // the problem actually shown even when 0 was requested.
                    curProblemID =Convert.ToInt32(problemObj.getAttribute("pID"));

                    // getNotice runs on passes 0, 2, 4 and so on; the first pass also triggers the
                    // checks for 5 and 7, since 0 is divisible by both.
                    if (prohandletimes % 2 == 0)
                    {
                        System.Threading.Thread.Sleep(500);
                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "getNotice");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);
                    }



                    // Runs on passes 0, 5, 10 and so on.
                    if (prohandletimes % 5 == 0)
                    {
                        //定时获取虚拟答题卡内容
                        System.Threading.Thread.Sleep(500);
                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "switchProblemList");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);
                    }


                    // Runs on passes 0, 7, 14 and so on.
                    if (prohandletimes % 7 == 0)
                    {
                        System.Threading.Thread.Sleep(500);
                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "checkAnswer");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);
                    }

                    // With Interval 5, this is 2500 ms plus 0 to 4999 ms, so between 2.5 and just
                    // under 7.5 seconds.
                    int sleepinterval = Interval * 500+ra.Next(Interval * 1000);

                    System.Threading.Thread.Sleep(sleepinterval);

                    if (!NoSaveAnswer)
                    {
                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "saveAnswer");
                        // Random.Next(n) returns a value from 0 to n - 1, and returns 0 when n is
                        // 0. Four sub-entries give an answer from "0" to "3", and no sub-entries
                        // always give "0".
                        string answer = ra.Next(arr.Count).ToString();//随机回答

                        // Built by string joining. The answer is always a plain number, so nothing
                        // in it needs JSON escaping; mark and usedTime are fixed values.
                        string strAnswer = "[{\"problemID\":" + curProblemID + ",\"main\":\"" + answer + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";

                        parameters.Add("answer", strAnswer);
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);
                        Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "回答试题(" + curProgress + ")" + curProblemID);
                    }
                    // Raised before the end-time check, so each handled problem counts once.
                    prohandletimes++;


                    if (DateTime.Now > EndTime)
                    {
                        //考试时间到，交卷

                        parameters = new Dictionary<string, string>();
                        // The submit sequence runs in this order: count undone problems, save an
                        // empty answer with submitPaper set, load the after-test page, then ask
                        // for marking.
                        parameters.Add("action", "countUnDoneProblems");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);



                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "saveAnswer");
                        parameters.Add("answer", "[]");
                        parameters.Add("submitPaper", "true");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);


                        html = http.Get(Url + "/StudentCenter/Exam/Aftertest.aspx");

                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "markPaper");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);



                        Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "成功交卷！");
                        // Blocks this thread on console input after submitting, then ends this
                        // candidate's worker.
                        Console.ReadLine();
                        // Ends this worker after the submission, leaving the retry loop.
                        return;
                    }


                    // Zero or a negative next ID means the last problem was reached. The walk then
                    // restarts with pID 0 after an extra random pause, and keeps answering until
                    // EndTime.
                    if (nextProblemId > 0)
                    {
                        curProblemID = nextProblemId;
                    }
                    else
                    {
                        curProblemID = 0;
                        sleepinterval = Interval * 500 + ra.Next(Interval * 1000);
                        System.Threading.Thread.Sleep(sleepinterval);
                    }

                }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("出错:" + ex.Message);
                    Nature.Common.Logger.Log(Logger.LEVEL.ERROR, "[" + userName + "]StartSimTest出错", ex.Message + "\n" + ex.StackTrace);
                    // Waits 2.5 to 7.5 seconds before the retry loop starts the log-in again.
                    System.Threading.Thread.Sleep(2500 + new Random(Guid.NewGuid().GetHashCode()).Next(5000));
                }
            }
        }





        /// <summary>
        /// An older flow with different pages. It has no retry: any exception is logged once, and
        /// the method returns.
        /// </summary>
        public void StartSimTestV1()
        {
            try
            {
                Random ra = new Random(Guid.NewGuid().GetHashCode());

                string userName = GetNextUserName();
                Console.WriteLine("考生" + userName + "开始登陆");
                HttpHelper http = new HttpHelper();
                Dictionary<string, string> parameters = new Dictionary<string, string>();

                //将考生登陆考试系统

                int loginUserID = 435 + Convert.ToInt32(userName.Substring(1)) - 1;
                // Logs in by user ID rather than by name. Everything after the first character of
                // the name is parsed as a number and offset, so a name like x12 gives 435 + 12 - 1
                // = 446.
                string html = http.Post(Url + "/StudentCenter/EnterFromClient.aspx?UserID=" + loginUserID + "&ExamClient=3.0.1", parameters);
                html = http.Get(Url + "/StudentCenter/exam/Examlist.aspx");

                parameters = new Dictionary<string, string>();
                html = http.Post(Url + "/StudentCenter/PracticeAdmin/Data/LoadPracticeSetting.aspx", parameters);

                //GetUsetInfo
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getLoginUserInfo");
                parameters.Add("type", "practice");
                html = http.Post(Url + "/CommonCmp/Data/_User.aspx", parameters);
                JsonObject json = (JsonObject)JsonTextParser.ParseText(html);
                int userID = Convert.ToInt32(json.getAttribute("userID"));

                parameters = new Dictionary<string, string>();
                html = http.Post(Url + "/StudentCenter/CommonCmp/Data/_Navigator.aspx", parameters);

                //检查单点登陆
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "checkSingleLogin");
                html = http.Post(Url + "/CommonCmp/Data/_User.aspx", parameters);


                //获取当前考生待考列表
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getPaperList");
                html = http.Post(Url + "/StudentCenter/MyTest/Data/UnTestPaperList.aspx", parameters);

                //解析返回结果
                json = (JsonObject)JsonTextParser.ParseText(html);
                // Uses the first paper in the data array; if the array is empty, reading Items[0]
                // throws and ends this method through the catch block.
                JsonArray jarr = (JsonArray)json.getAttribute("data");
                JsonObject jobj = (JsonObject)jarr.Items[0];
                Cur_PaperID = Convert.ToInt32(jobj.getAttribute("paperID"));
                Cur_TestArrangeID = Convert.ToInt32(jobj.getAttribute("arrangeID"));

                //Setuserparamters
                parameters = new Dictionary<string, string>();
                parameters.Add("arrangeID", Cur_TestArrangeID.ToString());
                parameters.Add("paperID", Cur_PaperID.ToString());
                parameters.Add("userID", userID.ToString());
                html = http.Post(Url + "/StudentCenter/Exam/SelectServer.aspx", parameters);
                //Createtest
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "createTest");
                html = http.Post(Url + "/StudentCenter/Exam/createtest.aspx", parameters);

                // Polls every 5 seconds until the reply contains "true", with no limit on
                // attempts.
                while (!html.Contains("true"))
                {
                    System.Threading.Thread.Sleep(5000);
                    html = http.Post(Url + "/StudentCenter/Exam/createtest.aspx", parameters);
                }

                Console.WriteLine("考生" + userID + "进入考试");


                html = http.Get(Url + "/StudentCenter/Exam/beforeTest.aspx");


                parameters = new Dictionary<string, string>();
                parameters.Add("action", "validTestInfo");
                html = http.Post(Url + "/StudentCenter/Exam/beforeTest.aspx", parameters);



                html = http.Get(Url + "/StudentCenter/Exam/ShowProblem.aspx");

                Console.WriteLine("考生" + userName + "开始答题");
                //获取UserDetail
                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getUserDetails");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/User.aspx", parameters);

                parameters = new Dictionary<string, string>();
                parameters.Add("action", "getNotice");
                html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);

                //开始考试
                int curProblemID =0;
                while (true)
                {

                    //Getproblem
                    parameters = new Dictionary<string, string>();
                    parameters.Add("action", "getProblemDetails");
                    parameters.Add("arrangeID", Cur_TestArrangeID.ToString());
                    parameters.Add("index", string.Empty);
                    parameters.Add("pID", curProblemID.ToString());
                    parameters.Add("paperID", Cur_PaperID.ToString());
                    parameters.Add("userID", userID.ToString());
                    
                    html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);
                    if (string.IsNullOrEmpty(html))
                    {
                        Console.WriteLine("学生" + userName + "GetProblem(" + curProblemID + ") 失败！");
                    }

                    JsonObject problemObj = (JsonObject)JsonTextParser.ParseText(html);
                    int preProblemId = Convert.ToInt32(problemObj.getAttribute("preProblemID"));//上一题
                    int nextProblemId = Convert.ToInt32(problemObj.getAttribute("nextProblemID"));//下一题
                    string subs = (string)problemObj.getAttribute("subs");
                    JsonArray arr = new JsonArray();
                    if (subs.StartsWith("["))
                        arr = (JsonArray)JsonTextParser.ParseText(subs);
                    string curProgress = (string)problemObj.getAttribute("curProgress");
                    // Replaces the requested ID with the one the server returned, as in
                    // StartSimTest.
                    curProblemID = Convert.ToInt32(problemObj.getAttribute("pID"));


                    //getAnswer
                    parameters = new Dictionary<string, string>();
                    parameters.Add("action", "getUserAnswer");
                    parameters.Add("arrangeID", Cur_TestArrangeID.ToString());
                    parameters.Add("index", string.Empty);
                    parameters.Add("pID", curProblemID.ToString());
                    parameters.Add("paperID", Cur_PaperID.ToString());
                    parameters.Add("userID", userID.ToString());
                    html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);

                    // A fixed pause of 2 to 4 seconds per problem, independent of Interval.
                    int sleepinterval = 2000+ra.Next(2000);
                    System.Threading.Thread.Sleep(sleepinterval);
                    parameters = new Dictionary<string, string>();
                    parameters.Add("action", "saveAnswer");
                    // Same random choice as in StartSimTest. This flow always saves, whatever
                    // NoSaveAnswer holds.
                    string answer = ra.Next(arr.Count).ToString();//随机回答
                    string strAnswer = "[{\"problemID\":" + curProblemID + ",\"main\":\"" + answer + "\",\"subs\":[],\"attachMents\":[],\"mark\":0,\"usedTime\":58}]";
                    parameters.Add("answer", strAnswer);
                    html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);
                    Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "回答试题(" + curProgress + ")" + curProblemID);


                    // Like StartSimTest, the paper is submitted once; then the walk ends.
                    if (DateTime.Now > EndTime)
                    {
                        //考试时间到，交卷
                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "countUnDoneProblems");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);

                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "saveAnswer");
                        parameters.Add("answer", "[]");
                        parameters.Add("submitPaper", "true");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Problem.aspx", parameters);


                        html = http.Get(Url + "/StudentCenter/Exam/Aftertest.aspx");

                        parameters = new Dictionary<string, string>();
                        parameters.Add("action", "markPaper");
                        html = http.Post(Url + "/StudentCenter/Exam/ajax/Paper.aspx", parameters);

                        Console.WriteLine("[" + DateTime.Now.ToString() + "]考生" + userName + "成功交卷！");
                        // Leaves the loop after submitting, and the method then returns.
                        break;
                    }


                    if (nextProblemId > 0)
                    {

                        curProblemID = nextProblemId;
                    }
                    else
                    {
                        // After the last problem, it waits 5 seconds and asks for pID 0 again.
                        curProblemID = 0;
                        System.Threading.Thread.Sleep(5000);
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("出错:" + ex.Message);
                Nature.Common.Logger.Log(Logger.LEVEL.ERROR, "", ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hands out names in list order under a lock. Once the list is used up it returns an empty
        /// string, and the worker then ends.
        /// </summary>
        private string GetNextUserName()
        {

            // The check and the increment sit under one lock, so two workers holding that lock
            // never get the same slot. This shares curStudentIndex with GetNextUserID.
            lock (StudentNameList)
            {
                if (curStudentIndex < StudentNameList.Count)
                {
               string tmpUserName= StudentNameList[curStudentIndex];
                    curStudentIndex++;
                    return tmpUserName;
                }
                else
                    return string.Empty;
            }
        }
    }
}
