// Part of the printer stand-ins (see README.md): the one printout journal file that the Posnet and
// Thermal controls and the native Elzab library (elzabdr.c) write every call they get to.
using System;
using System.IO;

namespace PelneRel.Stubs
{
    internal static class PrintoutJournal
    {
        public static readonly string FilePath = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "pelnerel-printout.txt");

        public static void Write(string printer, string line)
        {
            File.AppendAllText(FilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {printer}: {line.Replace("\t", " | ").Replace("\r", " ")}\n");
        }
    }
}
