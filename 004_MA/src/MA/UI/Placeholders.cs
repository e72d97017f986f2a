using System;
using System.Windows.Forms;
using MA.Model;
using MA.Utility;

namespace MA.UI
{
    class Wizard : Form
    {
        public bool ForcePromptLoginInfo;
        public bool InvokedOnStartup;
        public bool Cancelled;

        public Wizard(bool invokedOnStartup)
        {
            throw new NotImplementedException("issue 6");
        }
    }

    class BrowserWindow : Form
    {
        public void Navigate(string url, string urlData)
        {
            throw new NotImplementedException("issue 7");
        }

        public void Shutdown()
        {
            throw new NotImplementedException("issue 7");
        }
    }

    class FormStatistics : Form
    {
        public void UpdateStats(bool live)
        {
            throw new NotImplementedException("issue 7");
        }

        public void SetSource(BackupStatistics statistics, IBackupStatusStatistics runningStatistics, bool live)
        {
            throw new NotImplementedException("issue 7");
        }
    }

    class ResultsList : Form
    {
        public Subwindow<FormStatistics> statisticsWindow;

        public ResultsList()
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
