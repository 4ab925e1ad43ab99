/*
 * Finds a newer fix pack for a product, then downloads and unpacks it. GetLiveUpdateURL asks the
 * server for the product's XML listing and compares each matching node's Version with this
 * assembly's version. From the newer node it builds the D and B pack paths, and it stores the base
 * URL in Gdurl, so it must run before DownloadLiveUpdate. DownloadLiveUpdate joins that base with
 * a pack path and has DownloadItem fetch it through a BITS job that StatCheck polls. It then
 * extracts the zip and returns the path of the setup.exe inside.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows;
using System.Reflection;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Policy;
using SharpBits.Base;

namespace LMLiveUpdate
{
    /// <summary>
    /// Holds the relative paths of the B and D packs; both stay null when no newer version is
    /// found, and callers test for that.
    /// </summary>
    internal struct FixPackPath
    {
        public string szFixpackB;
        public string szFixpackD;
    }

    internal class LiveUpdate
    {
        /// <summary>
        /// Base download URL, filled by GetLiveUpdateURL and read by DownloadLiveUpdate; it stays
        /// empty until the first lookup.
        /// </summary>
        private static string Gdurl = string.Empty;
        public static FixPackPath GetLiveUpdateURL(string productName, string osSKU, string langName)
        {
            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            FixPackPath oResult = new FixPackPath();
            Gdurl = AcrHttp.AlririoHTTP.GetGDUrl();
            string strData = string.Empty;
            // strData carries the lookup's error text: empty means strResult holds the XML, and
            // anything else is thrown as the exception message.
            string strResult = AcrHttp.AlririoHTTP.GetXmlDataByModelSkuLang(productName,
                osSKU, langName, out strData);
            if (strData.Equals(""))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strResult);
                XmlNode root = doc.DocumentElement;
                foreach (XmlNode applications in root.ChildNodes)
                {
                    if (applications.Name.Equals("Application", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (XmlNode node in applications.ChildNodes)
                        {
                            // Only Node elements whose Name attribute equals the product name,
                            // ignoring case, are considered; a matching node without Version or
                            // InstallFile throws.
                            if (node.Name.Equals("Node", StringComparison.OrdinalIgnoreCase) && node.Attributes["Name"].Value.Equals(productName, StringComparison.OrdinalIgnoreCase))
                            {
                                Version nodeVersion = new Version(node.Attributes["Version"].Value);
                                // The break below leaves only the inner loop, so later Application
                                // elements are still scanned and a later newer node replaces the
                                // result.
                                if (nodeVersion > appVersion)
                                {
                                    string endWithB = "Fixpack-B.zip";
                                    string endWithD = "Fixpack-D.zip";

                                    string _FixpackPath = node.Attributes["InstallFile"].Value;
                                    _FixpackPath = _FixpackPath.ToLower();
                                    string matchString = @"application\fixpack\";
                                    // The prefix is 20 characters long, so this takes the 18
                                    // characters after it; InstallFile must be at least 38
                                    // characters or Substring throws.
                                    string _Language_Timestamp = _FixpackPath.Substring(matchString.Length, 18);
                                    // Keeps the first 20 characters of the lowercased InstallFile
                                    // itself, not the literal prefix.
                                    _FixpackPath = _FixpackPath.Substring(0, matchString.Length);

                                    string strFixpackDFile = _Language_Timestamp + "\\" + endWithD;
                                    _FixpackPath = _FixpackPath + strFixpackDFile;
                                    oResult.szFixpackD = _FixpackPath;
                                    // The suffix is appended after lowercasing, so its mixed case
                                    // survives and the case-sensitive Replace finds it; for prefix
                                    // P and segment S, D becomes P + S\Fixpack-D.zip and B becomes
                                    // P + S\Fixpack-B.zip.
                                    oResult.szFixpackB = _FixpackPath.Replace(endWithD, endWithB);
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                throw new Exception(strData);
            }
            return oResult;
        }

        /// <summary>
        /// Returns 0 when the file arrived, 1 when it was cancelled because the progress window was
        /// gone, and 2 on failure, including any exception thrown here.
        /// </summary>
        static private int DownloadItem(string _SrcPath, string _DstPath, string _szStatistic, bool progressbar = false)
        {
            try
            {
                BitsManager oBitsManager = new BitsManager();
                BitsJob oBitsJob = null;
                int iBitsJobState = 0;//0:Download done; 1:Cancel by progressbar; 2:Download failed.
                AutoResetEvent jobCreateResetEvent = new AutoResetEvent(false);
                // need to create folder before
                CheckFolder(_DstPath);

                string jobName = "ALRIRIO [" + Guid.NewGuid().ToString() + "] ACERUBT";
                if (oBitsJob == null)
                {
                    oBitsJob = oBitsManager.CreateJob(jobName, JobType.Download);
                }
                oBitsJob.Priority = JobPriority.ForeGround;
                string _SrcFile = _SrcPath + _szStatistic;
                oBitsJob.AddFile(_SrcFile, _DstPath); /* add file as many as u like */
                // Seeds the state that StatCheck copies in its constructor; the final value comes
                // from check._downloadState, not from this local.
                iBitsJobState = 1;

                StatCheck check = new StatCheck(ref oBitsJob, ref iBitsJobState, progressbar);
                jobCreateResetEvent.Reset();
                oBitsJob.Resume();

                TimerCallback timerDelegate = new TimerCallback(check.Check);
                // The first poll comes after one second, then every half second; the event passed
                // as state is what Check sets once the job reaches an end state.
                Timer timer = new Timer(timerDelegate, jobCreateResetEvent, 1000, 500);
                // There is no timeout, so this blocks until a Check tick signals.
                jobCreateResetEvent.WaitOne();
                iBitsJobState = check._downloadState;
                timer.Dispose();
                return iBitsJobState;
            }
            catch (Exception error)
            {
                return 2;
            }
        }

        /// <summary>
        /// Downloads Gdurl joined with serverurl into downloadpath\BZip and extracts it into
        /// downloadpath\BUnzip. It returns "c" on cancellation and null on a download or zip
        /// failure; e.g. downloadpath X and a Fixpack-D.zip URL put the zip at
        /// X\BZip\Fixpack-D.zip.
        /// </summary>
        static public string DownloadLiveUpdate(string serverurl, string downloadpath, bool progressbar = false)
        {
            string downURL = Path.Combine(Gdurl, serverurl);
            string localPathFile = Path.Combine(downloadpath, "BZip\\" + Path.GetFileName(serverurl));
            string _UnzipPath = Path.Combine(downloadpath, "BUnzip");
            CheckFolder(localPathFile);
            if (!Directory.Exists(_UnzipPath))
            {
                Directory.CreateDirectory(_UnzipPath);
            }
            Thread.Sleep(1000);
            int iResult = DownloadItem(downURL, localPathFile, "", progressbar);  // Create BITS job to download file
            if (iResult == 0)
            {
                try
                {
                    UnCompressFilesWithZip(localPathFile, _UnzipPath);
                    if (File.Exists(localPathFile))
                    {
                        // The zip is removed only after a successful extraction; on ZipException
                        // it stays in BZip.
                        File.Delete(localPathFile);
                    }
                }
                catch (ZipException ex)
                {
                    return null;
                }
            }
            else
            {
                if (iResult == 1)
                {
                    return "c";
                }
                else
                {
                    return null;
                }
            }
            return _UnzipPath + "\\setup.exe";
        }

        /// <summary>
        /// Does nothing when sourceFile is absent; extraction errors are rethrown unchanged so
        /// DownloadLiveUpdate can catch ZipException.
        /// </summary>
        private static void UnCompressFilesWithZip(string sourceFile, string targetPath)
        {
            FastZip unZip = new FastZip();
            try
            {
                if (File.Exists(sourceFile))
                {
                    unZip.ExtractZip(sourceFile, targetPath, "");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Takes a file path and creates its parent folder, along with any missing ancestors, when
        /// it does not exist.
        /// </summary>
        private static void CheckFolder(string filefullpath)
        {
            FileInfo _FilePath = new FileInfo(filefullpath);
            if (!_FilePath.Directory.Exists)
            {
                Directory.CreateDirectory(_FilePath.Directory.FullName);
            }
        }
    }
}
