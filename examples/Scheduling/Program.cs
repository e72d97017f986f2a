// Example for MELRONIX.UI.Scheduling, a dialog that no menu or button of the program opens. It
// starts the program's controller as Program.Main does (with the configuration saved by an
// earlier run), opens the dialog on the UI thread and, once the dialog is closed, prints the
// schedule now kept in the configuration, then exits as the program does.
using System;
using System.Windows.Forms;
using MA;
using MELRONIX.Model;

static class SchedulingExample
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        BramevioController controller = new BramevioController();
        if (controller.mainForm == null)
            return;
        controller.mainForm.BeginInvoke(new MethodInvoker(delegate
        {
            new MELRONIX.UI.Scheduling().ShowDialog();
            SchedulingInfoManaged schedule = Configuration.Instance.Schedule;
            bool hourly = schedule.scheduleMode == ScheduleMode.Hourly;
            int length = hourly ? schedule.minutesToRunBackup : schedule.hoursToRunBackup;
            Console.WriteLine("mode {0}, start {1}:{2:00}, length {3}", schedule.scheduleMode, schedule.startHour, schedule.startMinute,
                length == -1 ? "until the backup completes" : length + (hourly ? " minutes" : " hours"));
            controller.CloseProgram();
        }));
        Application.Run(controller);
    }
}
