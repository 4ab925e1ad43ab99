using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LMLiveUpdate.Tests
{
    // A served update folder (file:///) as the update service's stand-in reads it, with the
    // program's environment pointed at it. Mono's registry is kept in a folder of its own.
    internal class UpdateServer
    {
        public const string Product = "Launch Manager";
        public const string LanguageTimestamp = "en-us_201305011200";

        static UpdateServer()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        public UpdateServer()
        {
            Root = NewFolder();
            // The trailing slash keeps Root's last segment when relative list paths are resolved
            // against this base; without it, new Uri(base, relative) would drop that segment.
            Environment.SetEnvironmentVariable("LMLIVEUPDATE_SERVER", new Uri(Root + "/").AbsoluteUri);
            Environment.SetEnvironmentVariable("PROGRAMDATA", Path.Combine(Root, "ProgramData"));
        }

        public string Root { get; private set; }

        public string FixpackDFolder
        {
            // This is the folder under PROGRAMDATA where the tests expect the program to place
            // BZip and BUnzip.
            get { return Path.Combine(Root, "ProgramData", "OEM", "Launch Manager", "FixpackD"); }
        }

        public static void SetEdition(string editionID)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (editionID == null)
                {
                    // The false argument means a value that is already absent does not throw.
                    key.DeleteValue("EditionID", false);
                }
                else
                {
                    key.SetValue("EditionID", editionID);
                }
            }
        }

        public void WriteList(string sku, string lang, string name, string version)
        {
            // Product stands in the model segment, so a list lies at Root/Launch
            // Manager/{sku}/{lang}.xml.
            string folder = Directory.CreateDirectory(Path.Combine(Root, Product, sku)).FullName;
            File.WriteAllText(Path.Combine(folder, lang + ".xml"),
                "<Update><Application><Node Name=\"" + name + "\" Version=\"" + version
                + "\" InstallFile=\"Application\\Fixpack\\EN-US_201305011200\\Launch Manager.zip\"/></Application></Update>");
        }

        // Fixpack-D.zip holding a setup.exe that writes the file markPath, and a readme.
        public void WriteFixpackD(string markPath)
        {
            string content = NewFolder();
            File.WriteAllText(Path.Combine(content, "readme.txt"), "fix pack");
            CompilerParameters parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(content, "setup.exe") };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "class Setup { static void Main() { System.IO.File.WriteAllText(@\"" + markPath + "\", \"ran\"); } }");
            // A compile error fails the calling test here, before any zip is built.
            Xunit.Assert.Empty(results.Errors);
            string folder = Directory.CreateDirectory(Path.Combine(Root, "application", "fixpack", LanguageTimestamp)).FullName;
            // The zip is not recursive and has no filter, so it holds just readme.txt and
            // setup.exe at its top level.
            new FastZip().CreateZip(Path.Combine(folder, "Fixpack-D.zip"), content, false, null);
        }

        // Serves Root over http on a free loopback port instead, each answer after the delay, as a
        // slow server does, and points the program at it.
        public void AnswerAfter(int delay)
        {
            // Port 0 lets the OS pick a free port, which is read back below.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader request = new StreamReader(stream);
                        // The request line reads as "GET /path HTTP/1.x", so the second token is
                        // the path.
                        string path = request.ReadLine().Split(' ')[1];
                        // The headers are skipped up to the blank line that ends them.
                        while (request.ReadLine() != "")
                        {
                        }
                        Thread.Sleep(delay);
                        // The path is unescaped and its leading slash dropped, e.g.
                        // "/Launch%20Manager/8m1/en.xml" becomes "Launch Manager/8m1/en.xml" under
                        // Root.
                        byte[] body = File.ReadAllBytes(Path.Combine(Root, Uri.UnescapeDataString(path).Substring(1)));
                        // The connection is closed after each answer when the client is disposed,
                        // and Content-Length gives the reader the body size.
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("LMLIVEUPDATE_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        }

        private static string NewFolder()
        {
            // A GUID in "N" format makes each folder name unique, so servers never share files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LMLiveUpdate.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
