/*
 * Entry point that checks for a newer fix pack and installs it. It picks an OS SKU code and a
 * language and asks LiveUpdate for the D and B pack paths. It downloads D into ProgramData, runs
 * its setup.exe and waits for it to exit. Only when that setup exits with code 1124 is the B pack
 * fetched, with a progress window on Windows 6.2 and later, and its setup is started without
 * waiting. Every exception is caught and dropped, so failures end the program silently.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Globalization;

namespace LMLiveUpdate
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string szProductName = null;
            string szOSSKU = null;
            string szLangName = "EN";
            bool isProgressbar = true;
            

            // -p and -d each consume the following argument, and -d is true only for "1"; a flag
            // given last throws IndexOutOfRangeException, outside the try block.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-p")
                {
                    szProductName = args[++i];
                }
                else if (args[i] == "-d")
                {
                    isProgressbar = args[++i] == "1";
                }

            }
            #region Check Global Data 
            szProductName = "Launch Manager";
            isProgressbar = true;
            #endregion 
            
            try
            {
                string[] oeUpdateOSSKU = { "8m2", "8m1", "8p2", "8p1", "8sl2", "8sl1", "8cn2", "8cn1" };
                // OSSku indexes these eight codes; a value above 7 throws, and the catch below
                // absorbs it.
                szOSSKU = oeUpdateOSSKU[(int)Library.OSInfo.OSSku];
                szLangName = CultureInfo.CurrentUICulture.Parent.Name;
                // Takes the parent culture name, e.g. nb-NO gives nb, which is sent as no.
                FixPackPath oFixpackPath = LiveUpdate.GetLiveUpdateURL(szProductName, szOSSKU, szLangName.Replace("nb", "no"));
                // Otherwise B alone is fetched into TEMP, as long as its path is set.
                if (isProgressbar && oFixpackPath.szFixpackD != null)
                {
                    string localDownloadPath = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), @"OEM\Launch Manager\FixpackD");
                    Thread.Sleep(1000);
                    string strProcessName = LiveUpdate.DownloadLiveUpdate(oFixpackPath.szFixpackD, localDownloadPath);

                    if (strProcessName != null && strProcessName != "c")
                    {
                        Thread.Sleep(1000);
                        Process _Process = Process.Start(strProcessName);
                        _Process.WaitForExit();
                        // 1124 from the D setup is the only exit code that leads on to the B pack.
                        if (_Process.ExitCode == 1124 && oFixpackPath.szFixpackB != null)
                        {
                            string localDownloadPathB = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), @"OEM\Launch Manager\FixpackB");
                            int winMajor = Environment.OSVersion.Version.Major;
                            int winMinor = Environment.OSVersion.Version.Minor;
                            // Accepts version 6.2 and above; e.g. 6.1 takes the else branch and
                            // downloads with no window.
                            if ((winMajor > 6) || ((winMajor == 6) && (winMinor >= 2)))
                            {
                                // The WPF app runs on its own STA thread because this thread stays
                                // blocked in the download.
                                Thread newWindowThread = new Thread(() =>
                                {
                                    App app = new App();
                                    app.InitializeComponent();
                                    app.Run();
                                });
                                newWindowThread.SetApartmentState(ApartmentState.STA);
                                newWindowThread.Start();

                                IntPtr mywind = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                                // Polls once a second, with no limit, until a window with this
                                // exact title exists, trailing spaces included; StatCheck finds
                                // the window by the same title.
                                while (mywind == IntPtr.Zero)
                                {
                                    Thread.Sleep(1000);
                                    mywind = Library.NativeMethods.FindWindow(null, "Launch Manager     ");
                                }
                                Library.NativeMethods.SwitchToThisWindow(mywind, true);
                                strProcessName = LiveUpdate.DownloadLiveUpdate(oFixpackPath.szFixpackB, localDownloadPathB, true);
                            }
                            else
                            {
                                strProcessName = LiveUpdate.DownloadLiveUpdate(oFixpackPath.szFixpackB, localDownloadPathB);
                            }
                            if (strProcessName != null && strProcessName != "c")
                            {
                                Process.Start(strProcessName);
                            }
                        }
                    }

                }
                else if (oFixpackPath.szFixpackB != null)
                {
                    string localDownloadPathB = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), @"Launch Manager\FixpackB");
                    string strProcessName = LiveUpdate.DownloadLiveUpdate(oFixpackPath.szFixpackB, localDownloadPathB);
                    if (strProcessName != null && strProcessName != "c")
                    {
                        Process.Start(strProcessName);
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }
    }
}
