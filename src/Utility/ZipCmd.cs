/*
 * Runs the text in Command through a hidden cmd.exe with redirected streams. Run blocks until cmd
 * exits, then prints the captured standard output to the console instead of returning it.
 */
using System;
using System.Diagnostics;

namespace CaldeRia.Utility
{
    public class ZipCmd
    {
        String command;//要执行DOS命令

        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        /// <summary>   
        /// 运行DOS命令   
        /// </summary>   
        public void Run()
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;

            p.Start();
            // Standard error is drained in the background so that a full pipe cannot block cmd.
            p.BeginErrorReadLine();
            // Appending "&exit" makes cmd quit after the command, so "dir" is sent as "dir&exit".
            // Without it cmd would wait for more input, and ReadToEnd and WaitForExit would never
            // return.
            p.StandardInput.WriteLine(Command+ "&exit");
            p.StandardInput.AutoFlush = true;

            // 这里无论实际那种是否输出需要捕获输出信息否则异步操作p.WaitForExit()可能会一直挂起。   
            string res= p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            p.Close();
            Console.WriteLine(res);
        }
    }
}
