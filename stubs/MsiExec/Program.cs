// Stand-in for Windows Installer (msiexec.exe), which 012 Installation starts as "MsiExec.exe /X{code} /qn".
// It does what a quiet uninstall does to the machine's records: it removes the product's entry from
// HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall, records the request in msiexec.log in the working
// folder, and answers with msiexec's exit codes (0 done, 1605 unknown product, 1639 bad command line).
// Mono starts a program named *.exe from the working folder, so this file sits in the folder the uninstaller runs in.
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

static class MsiExec
{
    const int Success = 0, UnknownProduct = 1605, InvalidCommandLine = 1639;

    static int Main(string[] args)
    {
        string code = args.Where(a => a.StartsWith("/X", StringComparison.OrdinalIgnoreCase)).Select(a => a.Substring(2)).FirstOrDefault();
        int result = string.IsNullOrEmpty(code) ? InvalidCommandLine : Uninstall(code);
        File.AppendAllText("msiexec.log", string.Format("{0} -> {1}{2}", string.Join(" ", args), result, Environment.NewLine));
        return result;
    }

    static int Uninstall(string code)
    {
        using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true))
        {
            string entry = uninstall?.GetSubKeyNames().FirstOrDefault(n => n.Split('_').Any(p => p.Equals(code, StringComparison.OrdinalIgnoreCase)));
            if (entry == null)
                return UnknownProduct;
            uninstall.DeleteSubKeyTree(entry);
            return Success;
        }
    }
}
