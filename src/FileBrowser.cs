/*
 * Lets the user choose a file that matches a pattern such as "*.exe", handing on to Windows Forms'
 * OpenFileDialog. FileName is the chosen file's name, FilePath its full path.
 */
using System.IO;
using System.Windows.Forms;

namespace FTouchSL
{
    /// <summary>
    /// File chooser.
    /// </summary>
    public class FileBrowser
    {
        private OpenFileDialog dialog = new OpenFileDialog();

        public FileBrowser(string pattern)
        {
            dialog.Filter = pattern + "|" + pattern;
        }

        public DialogResult ShowDialog()
        {
            return dialog.ShowDialog();
        }

        public string FileName
        {
            get { return Path.GetFileName(dialog.FileName); }
        }

        public string FilePath
        {
            get { return dialog.FileName; }
        }
    }
}
