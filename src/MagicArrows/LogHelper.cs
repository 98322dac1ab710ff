using System;
using System.IO;

namespace MagicArrows
{
    public class LogHelper
    {
       private static string thePath = "*";


        public static void WriteToFile(string errorMessage, string className, string optioPath = "*")
        {
            DateTime now = DateTime.Now;
            string ffDate = string.Format("{0:yyyy-MM-dd}", now);
            string ffName = (string.Format("MW_{0}.log", ffDate));
            ffName = ffName.Replace("/", "-");

            if (thePath == "*") thePath = optioPath;

            var ffPath = string.Format("{0}{1}", thePath, ffName);

            if (!Directory.Exists(thePath))
            {

                Directory.CreateDirectory(thePath);

            }

            if (!File.Exists(ffPath))
            {
                FileStream myfile = File.Create(ffPath);
                myfile.Close();

            }

            using (StreamWriter w = new StreamWriter(ffPath, true))
            {
                w.WriteLine(string.Format("[{0} ON {1}] : {2}", DateTime.Now, className, errorMessage));
            }
        }
    }
}
