/*
 * Simulates students on the testonline exam pages. InitParam fills a static name list and can also
 * set StartTime and Interval. Each StartSimTest call takes one name, logs in, scrapes the paper
 * and arrangement ids, waits for StartTime, then creates the test, following the waiting or
 * before-test pages the server points to. It then makes 1000 timed answer posts through
 * testcontrol.aspx, reversing direction at the first and last question. Exceptions are added to a
 * shared error log, passed to delegateOutputError, and followed by a fresh login for the same
 * student.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Nature.Common.Json;
using System.Text.RegularExpressions;

namespace SimPressN5.html
{
    /// <summary>
    /// Worker for the testonline pages: it pages back and forth through questions instead of
    /// following a next-problem chain. Its state is static and separate from SimTestWorker's; each
    /// worker thread keeps its own Cur_* values.
    /// </summary>
    class SimTestWorker1
    {
        /// <summary>
        /// Called from the worker thread while StrError is locked. It receives the shared
        /// StringBuilder itself and the current error count.
        /// </summary>
        public SimTestWorker1.OutputErrorInfo delegateOutputError = null;
        public static string Url = string.Empty; //训练中心Url
        [ThreadStatic]
        public static int Cur_PaperID = 0;
        [ThreadStatic]
        public static int Cur_TestArrangeID = 0;
        public static List<string> StudentNameList = new List<string>();            //模拟考生用户列表
        public static List<string> StudentPasswordList = new List<string>();        //模拟考生密码列表
        public static DateTime StartTime = DateTime.Now;//进入考试的日期和时间
        public static int Interval = 5;   //答题间隔

        public static List<int> Studentlist = new List<int>();
        /// <summary>
        /// Returns the one instance created by the static initializer. Instances made with new
        /// share all the same static state anyway.
        /// </summary>
        public static SimTestWorker1 GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Same cursor rule as in SimTestWorker, applied to this class's own Studentlist and
        /// curStudentIndex.
        /// </summary>
        public static int GetNextUserID()
        {
            lock (Studentlist)
            {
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
        public SimTestWorker1()
        {

        }
        /// <summary>
        /// Calls the three-argument overload first, which replaces the name list and Url, then sets
        /// StartTime and the Interval used in the answer pauses.
        /// </summary>
        public static void InitParam(string url, string userName1, string userName2, DateTime startTime,int second)
        {
            InitParam(url, userName1, userName2);
            StartTime = startTime;
            Interval = second;
        }

        /// <summary>
        /// Expands a name range the same way as SimTestWorker.InitParam: "s0001" to "s0120" gives
        /// 120 zero-padded names sharing the prefix "s0", and "s1" to "s12" gives s1..s12.
        /// </summary>
        public static void InitParam(string url, string userName1, string userName2)//考生区间:username1~username2
        {
            Url = url;
            StudentNameList = new List<string>();
            if(userName1.Equals(userName2))
            {
                StudentNameList.Add(userName1);
            }
            else
            {
                 string strPrefix=string.Empty;
                 int iBegin = 0;
                 int iEnd = 0;
                 int iLength = 0;
                 for(var i=0;i<userName1.Length;i++)
                 {
                     if(userName1.Substring(0,i+1)==userName2.Substring(0,i+1) && i<userName1.Length-1)
                     {
                         continue;
                     }
                     else
                     {
                          strPrefix=userName1.Substring(0,i);
                          iLength = userName1.Substring(i).Length;
                         iBegin = Convert.ToInt32(userName1.Substring(i));
                         iEnd = Convert.ToInt32(userName2.Substring(i));
                         break;
                     }
                 }
                 for(var i=iBegin;i<=iEnd;i++)
                 {
                     var strnum =string.Empty;
                     // Builds a format of iLength zeros, so with width 3 the number 7 becomes
                     // "007".
                     for(var j=1;j<=iLength;j++)
                     {
                         strnum += "0";
                     }
                     StudentNameList.Add(strPrefix+i.ToString(strnum));
                 }
            }
            
        }

        /// <summary>
        /// The name is taken once, and with no name left the worker ends; after an exception the
        /// same student logs in again, and after 1000 answers or a CreateTest failure the outer loop
        /// ends.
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

                    Random rn = new Random(Guid.NewGuid().GetHashCode());
                    Console.WriteLine("考生" + strUserName + "开始登陆");
                    HttpHelper httpHelper = new HttpHelper();
                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                    // Logs in with the student name as both UserName and Password in the query
                    // string, through an HttpHelper created for this attempt.
                    string retmsg = httpHelper.Post(Url + "/StudentCenter/testonline/LoginFromClient.aspx?ExamClient=2.0&UserName=" + strUserName + "&Password=" + strUserName, postdata);//考生登陆
                    
                     retmsg = httpHelper.Get(Url + "/StudentCenter/testonline/Examlist.aspx");//刷新试题列表
                    
                    // Takes the first StartArrange(...) call. For "StartArrange(7,3)" the paper id
                    // is 7 and the arrangement id is 3. With no match, Convert.ToInt32 on an empty
                    // string throws and the catch retries.
                    string sPattern = "StartArrange\\((?<paperid>[\\d]+),(?<arrangeid>[\\d]+)\\)";

                    Match pMatch = Regex.Match(retmsg, sPattern);
                    Cur_PaperID = Convert.ToInt32(pMatch.Groups["paperid"].Value);
                    Cur_TestArrangeID = Convert.ToInt32(pMatch.Groups["arrangeid"].Value);


                    System.Threading.Thread.Sleep(1000);
                    while (System.DateTime.Now < StartTime)
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                    // The same dictionary is cleared and reused for every form from here on.
                    postdata.Clear();
                    postdata.Add("PaperID", Cur_PaperID.ToString());
                    postdata.Add("TestArrangeID", Cur_TestArrangeID.ToString());
                    retmsg = httpHelper.Post(Url + "/StudentCenter/testonline/CreateTest.aspx",postdata);
                    // CreateTest may answer with a page that points elsewhere. For beforeTest, the
                    // worker polls every 5 s until a response mentions ShowProblem.aspx.
                    if (retmsg.Contains("beforeTest.aspx"))
                    {
                        while (true)
                        {
                            retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/beforeTest.aspx");
                            System.Threading.Thread.Sleep(5000);
                            if (retmsg.Contains("ShowProblem.aspx"))
                            {
                                break;
                            }
                        }
                    }
                    else if (retmsg.IndexOf("waitingInit.aspx", StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        Console.WriteLine("考生" + strUserName + "WaitingInit");
                        while (true)
                        {
                            retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/WaitingInit.aspx");
                            System.Threading.Thread.Sleep(5000);
                            if (retmsg.Contains("CreateTest.aspx"))
                            {
                                break;
                            }
                        }
                        retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/CreateTest.aspx");
                       
                    }

                    // retmsg here is the last poll response, the repeated CreateTest response, or
                    // the first CreateTest response, depending on the branch taken. Without a
                    // ShowProblem.aspx link the break ends the worker with no retry.
                    if (retmsg.IndexOf("ShowProblem.aspx", StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/ShowProblem.aspx");
                        retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/ringin.wav");
                    }
                    else
                    {
                        Console.WriteLine("CreateTest时发生错误。" + retmsg);
                        break;
                    }

                    #region 做题
                    int num = 0;
                    // 1 asks testcontrol.aspx for the next question and -1 for the previous one,
                    // through the Next query value.
                    int direction = 1;
                    do
                    {
                        num++;
                        int interval = Interval * 500 + rn.Next(Interval * 1000);
                        System.Threading.Thread.Sleep(interval);
                        postdata.Clear();
                        // Posts a random key from 0 to 3 as the answer on each step.
                        postdata.Add("MYKEY", rn.Next(4).ToString());

                        retmsg = httpHelper.Post(
                            Url + "/StudentCenter/testonline/testcontrol.aspx?Next=" + direction + "&Mark=0",
                            postdata);
                        System.Threading.Thread.Sleep(10);
                        retmsg = httpHelper.Get(Url + "/StudentCenter/TestOnline/ShowProblem.aspx");
                        System.Threading.Thread.Sleep(10);
                        httpHelper.Get(Url + "/StudentCenter/TestOnline/ringin.wav");

                        
                        // The pattern reads the current and total question numbers from the page.
                        // For "<strong>5</strong>/40" it gives pIndex 5 and pCount 40.
                        Match pMatch1 = Regex.Match(retmsg, "题号：<strong>(?<pIndex>[\\d]+)</strong>/(?<pCount>[\\d]+)[^<]*</div>");
                        if(pMatch1.Success)
                        {
                            int pIndex = Convert.ToInt32(pMatch1.Groups["pIndex"].Value);
                              int pCount = Convert.ToInt32(pMatch1.Groups["pCount"].Value);
                            // Going forward at 40/40 switches to backward, and going backward at 1
                            // switches to forward. With a single question the first check sets -1
                            // and the second sets it straight back to 1.
                            if (direction == 1 && pIndex == pCount)
                            {
                                direction = -1;
                            }
                            if (direction == -1 && pIndex == 1)
                            {
                                direction = 1;
                            }

                            Console.WriteLine("考生" + strUserName + "回答试题" + pIndex + "/" + pCount + ",方向" + direction);
                             
                        }
                        else
                        {

                            // When the page does not match, the response is logged and the
                            // direction stays as it was.
                            Nature.Common.Logger.Log(Nature.Common.Logger.LEVEL.ERROR, "[" + strUserName + "]载入试题时出错:", retmsg);
                        }
                    }
                    while (num < 1000);

                    #endregion
                }
                catch (Exception ex)
                {
                    // The error is logged, then the thread sleeps 2500 to 7499 ms before recording
                    // it in the shared error text.
                    Console.WriteLine("出错:" + ex.Message);
                    Nature.Common.Logger.Log(Nature.Common.Logger.LEVEL.ERROR, "[" + strUserName + "]StartSimTest出错", ex.Message + "\n" + ex.StackTrace);
                    System.Threading.Thread.Sleep(2500+new Random(Guid.NewGuid().GetHashCode()).Next(5000));
                    // Errors from all workers are collected here under a lock, with a shared
                    // count, and handed to delegateOutputError for the screen to show.
                    lock (StrError)
                    {
                        StrError.AppendLine(DateTime.Now.ToString() + "[" + strUserName + "]StartSimTest出错");
                        StrError.AppendLine(ex.Message + "\n" + ex.StackTrace);
                        ErrCount++;
                        if (delegateOutputError != null)
                        {
                            delegateOutputError(StrError, ErrCount);
                        }
                    }
                    // Restarts from login with the same name. The break below is reached only
                    // after all 1000 steps finish.
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Appended to by every worker under its own lock. Nothing in this class clears it, so the
        /// callback receives the whole history each time.
        /// </summary>
        public static StringBuilder StrError = new StringBuilder();
        /// <summary>
        /// Incremented only while StrError is locked, so it matches the number of errors appended.
        /// </summary>
        public static int ErrCount = 0;

        private string GetNextUserName()
        {

            lock (StudentNameList)
            {
                if (curStudentIndex < StudentNameList.Count)
                {
                    string re = StudentNameList[curStudentIndex];
                    curStudentIndex++;
                    return re;
                }else
                {
                    return string.Empty;
                }
            }
        }
          //获取下一个下标实例变量
        public static int curStudentIndex = 0;
      //声明委托
        public delegate void OutputErrorInfo(StringBuilder sb, int value);
 

        //实例化自己
        private static SimTestWorker1 _instance = new SimTestWorker1();
    }
}
