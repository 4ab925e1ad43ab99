using System;
using System.CodeDom.Compiler;
using System.IO;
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
            Environment.SetEnvironmentVariable("LMLIVEUPDATE_SERVER", new Uri(Root + "/").AbsoluteUri);
            Environment.SetEnvironmentVariable("PROGRAMDATA", Path.Combine(Root, "ProgramData"));
        }

        public string Root { get; private set; }

        public string FixpackDFolder
        {
            get { return Path.Combine(Root, "ProgramData", "OEM", "Launch Manager", "FixpackD"); }
        }

        public static void SetEdition(string editionID)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (editionID == null)
                {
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
            Xunit.Assert.Empty(results.Errors);
            string folder = Directory.CreateDirectory(Path.Combine(Root, "application", "fixpack", LanguageTimestamp)).FullName;
            new FastZip().CreateZip(Path.Combine(folder, "Fixpack-D.zip"), content, false, null);
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LMLiveUpdate.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
