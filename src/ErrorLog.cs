/*
 * Appends the exception's message, stack trace and each inner exception to ErrorLog.txt beside the
 * program, followed by a separator; IOExceptions while writing are ignored.
 */
using System;
using System.IO;
using System.Reflection;

namespace FTouchSL
{
    internal class ErrorLog
    {
        public static void Write(Exception ex)
        {
            StreamWriter sw=null;

            try
            {
                sw = File.AppendText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "ErrorLog.txt"));
                sw.WriteLine(DateTime.Now + " : " + ex.Message);
                sw.WriteLine(ex.StackTrace);

                // Each inner exception in the chain is written in full through its ToString.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    sw.WriteLine(ex);
                }

                sw.WriteLine();
                sw.WriteLine("--------------------------------------------------");
                sw.WriteLine();
            }
            catch (IOException)
            {
            }
            finally
            {
                // sw stays null if the file could not be opened.
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
