/*
 * Adds one line, stamped with the time and a caller label, to a daily log file named
 * MW_yyyy-MM-dd.log. It creates the folder and the file if they are missing.
 */
using System;
using System.IO;

namespace MagicArrows
{
    public class LogHelper
    {
       /// <summary>
       /// "*" means no folder has been chosen yet. The first call that passes a real path sets the
       /// folder for the rest of the process, and path arguments on later calls are ignored.
       /// </summary>
       private static string thePath = "*";


        public static void WriteToFile(string message, string where, string path = "*")
        {
            DateTime now = DateTime.Now;
            string fileDate = string.Format("{0:yyyy-MM-dd}", now);
            string fileName = string.Format("MW_{0}.log", fileDate);
            fileName = fileName.Replace("/", "-");

            if (thePath == "*") thePath = path;

            // Folder and file name are joined with no separator, so the folder must end with one.
            var filePath = string.Format("{0}{1}", thePath, fileName);

            if (!Directory.Exists(thePath))
            {

                Directory.CreateDirectory(thePath);

            }

            if (!File.Exists(filePath))
            {
                FileStream myfile = File.Create(filePath);
                myfile.Close();

            }

            using (StreamWriter w = new StreamWriter(filePath, true))
            {
                w.WriteLine(string.Format("[{0} ON {1}] : {2}", DateTime.Now, where, message));
            }
        }
    }
}
