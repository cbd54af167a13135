// Stand-in for the game client main.exe, which cannot be had here and is not rebuilt. It only
// records that it was started and where: it writes its working directory into started.txt in
// that directory and prints it.
using System;
using System.IO;

namespace MainStandIn
{
    public static class Program
    {
        public static void Main()
        {
            string workDir = Directory.GetCurrentDirectory();
            File.WriteAllText(Path.Combine(workDir, "started.txt"), workDir);
            Console.WriteLine(workDir);
        }
    }
}
