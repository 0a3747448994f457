/*
 * Runs startup in one of two modes. With exactly three arguments led by "/service", it runs
 * Tunnel.Service under the name in args[1]. Meanwhile a background thread waits for the process
 * whose id is args[2] and, if that process shares this executable's path, removes the service
 * after it exits. Otherwise a named mutex owned by the first instance makes any later copy show a
 * message and exit. The first copy then writes embedded DLLs beside the executable, picking the
 * lorlatra variant by OS major version and replacing any existing file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the mutex stays referenced while the app runs; it is created only
        /// outside service mode.
        /// </summary>
        private Mutex mutex;

        public App()
        {
            this.Startup += App_Startup;
        }
        /// <summary>
        /// 启动处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // For "/service name 1234", args[1] is the service name and args[2] the parent process
            // id.
            var args = e.Args;//当前进程的启动参数
            //如果是开机服务执行
            if (args.Length == 3 && args[0] == "/service")
            {
                Thread thread = new Thread(() =>
                {//检查父进程是否存在
                    try
                    {
                        var p = System.Diagnostics.Process.GetCurrentProcess();//当前进程
                        var parentProcess = System.Diagnostics.Process.GetProcessById(int.Parse(args[2]));//父进程
                        // If the pid belongs to another executable, the watcher stops here and the
                        // service is never removed.
                        if (parentProcess.MainModule.FileName != p.MainModule.FileName)
                        {//如果获取到的父进程 进程ID对应的路径与当前进程的一致 则是进程对应的真实的父级进程  
                            return;
                        }
                        // A non-numeric pid, a process that has already gone, or an unreadable
                        // MainModule throws, and the empty catch swallows it.
                        parentProcess.WaitForExit();//父进程是否执行完成
                        Tunnel.Service.Remove(args[1], false);//如果父进程意外挂掉 删除服务
                    }
                    catch
                    {
                    }
                });
                thread.Start();//启动父进程检测线程
                Tunnel.Service.Run(args[1]);//启动服务
                // By now Run has returned; if the watcher is still blocked in WaitForExit, the
                // interrupt ends that wait through the empty catch, skipping removal.
                thread.Interrupt();
                // Service mode ends here, so it takes no mutex and extracts no DLLs.
                return;
            }
            //如果当前应用已经启动，不重复启动
            mutex = new Mutex(true, "lorlatraexeaaaa", out bool flag);
            // With initiallyOwned true, flag is false only when another process already holds this
            // name.
            if (!flag)
            {
                MessageBox.Show("程序右下角已经打开，不能重复开启");
                // Exit ends the process at once, so a second instance never reaches extraction.
                Environment.Exit(0);
            }
            //否则就启动窗口
            ExtractDlls();
        }
        /// <summary>
        /// 解压dll文件
        /// </summary>
        private void ExtractDlls()
        {
            ExtractEmbeddedDll("tunnel.dll");
            // Any major version other than 10 gets the w7 build. Both are written as lorlatra.dll.
            if (Environment.OSVersion.Version.Major == 10)
            {
                ExtractEmbeddedDll("lorlatra_w10.dll", "lorlatra.dll");
            }
            else
            {
                ExtractEmbeddedDll("lorlatra_w7.dll", "lorlatra.dll");
            }

        }
        /// <summary>
        /// 提取嵌入dll
        /// </summary>
        /// <param name="dllName"><![CDATA[完整dll名称,如tunnel.dll]]></param>
        /// <param name="exDllName"><![CDATA[如果程序集与当前模块名想不同,可以通过此值指定成其它名称]]></param>
        /// <returns><![CDATA[文件完整的路径]]></returns>
        private string ExtractEmbeddedDll(string dllName, string exDllName = null)
        {
            // When no target name is given, the file keeps the resource's name.
            if (exDllName == null) { exDllName = dllName; }
            //将dll提取到当前进程目录下
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exDllName);//拼接完整路径
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                    // If the old file can't be deleted, for example while another process has it
                    // loaded, nothing is written and "" comes back; the callers here ignore the
                    // result.
                    return "";
                }
            }
            //获取当前程序集
            var asm = Assembly.GetExecutingAssembly();
            //在csproj中配置嵌入文件是,已指定其路径为[程序集名称.libs.dllName]
            string res = "lorlatra.libs." + dllName;
            using (Stream strm = asm.GetManifestResourceStream(res))
            {
                if (strm == null) throw new FileNotFoundException("资源 " + res + " 未找到！");
                // The whole resource is buffered in memory, then written to path in one call.
                byte[] buf = new byte[(int)strm.Length];
                strm.Read(buf, 0, buf.Length);
                File.WriteAllBytes(path, buf);
                return path;
            }
        }
    }
}
