/*
 * A background job, run through the IJob base, that fills in the hash and size of each asset in a
 * list. DoJob walks Assets in order and first marks each asset IsExist = false. For each file
 * found on disk, it then stores the MD5 string and the byte length. Any exception shows a message
 * box on the UI thread and is then rethrown.
 */
using System;
using System.Collections.Generic;
using CaldeRia.Controls;
using System.Windows;
using System.Windows.Threading;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    public class MD5Job : IJob
    {
        private List<Asset> _Assets;

        public List<Asset> Assets
        {
            get { return _Assets; }
            set { _Assets = value; }
        }

        public override decimal GetProgress()
        {
            // The base call's return value is discarded, and Progress is read after that call has
            // run.
            base.GetProgress();
            return Progress;
        }

        public MD5Job()
        {

        }

        public MD5Job(List<Asset> assets)
        {
            Assets = assets;
        }

        /// <summary>
        /// 执行这个任务的内容
        /// </summary>
        protected override bool DoJob()
        {
            bool isSuccess;
            try
            {
                Assets.ForEach(a =>
                {
                    // IsExist is cleared on each asset and not set again in this loop, so it reads
                    // false afterward even for files that were hashed.
                    a.IsExist = false;
                    if (System.IO.File.Exists(a.Path))
                    {
                        a.MD5 = MD5Helper.GetMD5FileString(a.Path);
                        a.Size = new System.IO.FileInfo(a.Path).Length;
                    }
                }
                );
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Invoke runs the box on the UI dispatcher and waits for it to close before the
                // exception is rethrown.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { CustomMessageBox.Show("消息", "有程序正在使用这个文件，请关闭该程序!"); }));
                throw ex;
            }
            return isSuccess;
        }

        protected override void DoJobCompleted(IAsyncResult ar)
        {
            base.DoJobCompleted(ar);
        }
    }
}
