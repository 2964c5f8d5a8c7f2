// Stand-in for CommonS360, the maker's shared library, which cannot be had here: only the
// Debug.WriteLog that this library calls, appending one dated line to a log file beside the program.
using System;
using System.IO;

namespace CommonS360
{
    public class Debug
    {
        public static void WriteLog(string mensaje, Exception ex, int nivel, string appName)
        {
            string linea = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + nivel + "] " + appName + ": " + mensaje;
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "log.txt"), linea + Environment.NewLine);
        }
    }
}
