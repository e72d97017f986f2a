/*
 * A Windows Forms dialog for editing the backup schedule held by BramevioController. The
 * constructor fetches the scheduling info and selects its mode, which runs
 * comboScheduleMode_SelectedIndexChanged and so UpdateControls, which shows the fields that mode
 * uses and fills their lists. Mode and backup length are written into the schedule object as soon
 * as they change. The start time and the day are read only when button1 is clicked, which then
 * hands the object to SetSchedulingInfo and closes; button2 closes without that call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MA;
using MA.UI;

namespace MELRONIX.UI
{
    public class Scheduling : Form
    {
        /// <summary>
        /// The scheduling object being edited. It is fetched once in the constructor, changed by
        /// the selection handlers and by button1_Click, and passed back to the controller only from
        /// button1_Click.
        /// </summary>
        MELRONIX.Model.SchedulingInfoManaged schedule;

        private System.ComponentModel.IContainer components;
        private ComboBox comboBoxDayOfWeekMonth;
        private GroupBox groupBox5;
        private Label labelDayOfWeekMonth;
        private TextBox textBoxBackupStarts;
        private Label labelBackupStarts;
        private ComboBox comboScheduleMode;
        private Label labelBackupLength;
        private ComboBox comboBackupLength;
        private Button button1;
        private Button button2;

        /// <summary>
        /// Any value other than the five named modes falls through to the fixed text "Schedule?".
        /// </summary>
        public static string GetScheduleText(MELRONIX.Model.ScheduleMode mode)
        {
            if (mode == Model.ScheduleMode.Continuous)
            {
                return ResourceText.Continuous;
            }
            else if (mode == Model.ScheduleMode.Hourly)
            {
                return ResourceText.Hourly;
            }
            else if (mode == Model.ScheduleMode.Daily)
            {
                return ResourceText.Daily;
            }
            else if (mode == Model.ScheduleMode.Weekly)
            {
                return ResourceText.Weekly;
            }
            else if (mode == Model.ScheduleMode.Monthly)
            {
                return ResourceText.Monthly;
            }
            else
            {
                return "Schedule?";
            }
        }

        public Scheduling()
        {
            InitializeComponent();

            // This must come before SelectedIndex is set below, because setting it runs a handler
            // that writes into schedule.
            schedule = BramevioController.Instance.GetSchedulingInfo();

            // The item order must match the ScheduleMode values. The index is cast to and from the
            // enum, with Continuous = 0, Hourly = 1, Daily = 2, Weekly = 3, Monthly = 4.
            comboScheduleMode.Items.Add(ResourceText.Continuous);
            comboScheduleMode.Items.Add(ResourceText.Hourly);
            comboScheduleMode.Items.Add(ResourceText.Daily);
            comboScheduleMode.Items.Add(ResourceText.Weekly);
            comboScheduleMode.Items.Add(ResourceText.Monthly);

            // Setting the index raises comboScheduleMode_SelectedIndexChanged, which stores the
            // same mode back and calls UpdateControls. A stored mode outside 0–4 is not a valid
            // index for this five-item list.
            comboScheduleMode.SelectedIndex = (int)schedule.scheduleMode;

            UpdateControls();
        }

        /// <summary>
        /// Called after construction and on every mode change. For the current mode it sets which
        /// controls are visible, refills the lists and selects the stored values.
        /// </summary>
        private void UpdateControls()
        {
            // Item 0 is always "until backup completes", so index N maps directly to N minutes or
            // N hours in the modes below.
            comboBackupLength.Items.Clear();
            comboBackupLength.Items.Add(ResourceText.UntilBackupCompletes);

            // Set only by the modes that use a start time, so the shared "HH:MM" text is written
            // once after the switch.
            bool showHourMinute = false;

            switch (schedule.scheduleMode)
            {
                case Model.ScheduleMode.Continuous:
                    {
                        labelBackupStarts.Visible = false;
                        textBoxBackupStarts.Visible = false;
                        labelDayOfWeekMonth.Visible = false;
                        comboBoxDayOfWeekMonth.Visible = false;
                        labelBackupLength.Visible = false;
                        comboBackupLength.Visible = false;
                        break;
                    }
                case Model.ScheduleMode.Hourly:
                    {
                        labelBackupStarts.Visible = false;
                        textBoxBackupStarts.Visible = false;
                        labelDayOfWeekMonth.Visible = false;
                        comboBoxDayOfWeekMonth.Visible = false;
                        labelBackupLength.Visible = true;
                        comboBackupLength.Visible = true;

                        // 1 - 59
                        for (int min = 1; min < 60; ++min)
                        {
                            string str = String.Format("{0} {1}", min, ResourceText.Minutes);
                            comboBackupLength.Items.Add(str);
                        }

                        // -1 maps to item 0. Otherwise the stored minutes are used as the index,
                        // e.g. 15 selects "15 Minutes" at index 15, so the list covers -1 and
                        // 1–59.
                        if (schedule.minutesToRunBackup == -1)
                        {
                            // Run Until Backup Completes
                            comboBackupLength.SelectedIndex = 0;
                        }
                        else
                        {
                            // index 1 = 1 minute | index 2 = 2 minutes | etc...
                            comboBackupLength.SelectedIndex = schedule.minutesToRunBackup;
                        }
                        break;
                    }
                case Model.ScheduleMode.Daily:
                    {
                        labelBackupStarts.Visible = true;
                        textBoxBackupStarts.Visible = true;
                        showHourMinute = true;
                        labelDayOfWeekMonth.Visible = false;
                        comboBoxDayOfWeekMonth.Visible = false;
                        labelBackupLength.Visible = true;
                        comboBackupLength.Visible = true;

                        // 1 - 11
                        for (int hour = 1; hour < 12; ++hour)
                        {
                            string str = String.Format("{0} {1}", hour, ResourceText.Hours);
                            comboBackupLength.Items.Add(str);
                        }

                        // Same mapping in hours, e.g. hoursToRunBackup 3 selects "3 Hours" at
                        // index 3. The list covers -1 and 1–11.
                        if (schedule.hoursToRunBackup == -1)
                        {
                            // Until backup completes
                            comboBackupLength.SelectedIndex = 0;
                        }
                        else
                        {
                            // Indices 1 - 11 represent the hours the user selected
                            comboBackupLength.SelectedIndex = schedule.hoursToRunBackup;
                        }
                        break;
                    }
                case Model.ScheduleMode.Weekly:
                    {
                        labelBackupStarts.Visible = true;
                        textBoxBackupStarts.Visible = true;
                        showHourMinute = true;
                        labelDayOfWeekMonth.Visible = true;
                        comboBoxDayOfWeekMonth.Visible = true;
                        labelBackupLength.Visible = false;
                        comboBackupLength.Visible = false;
                        comboBoxDayOfWeekMonth.Items.Clear();
                        // Casting 0–6 to DayOfWeek gives Sunday through Saturday, so the stored
                        // startDayOfTheWeek is the index with 0 = Sunday. The item text is the
                        // enum name from ToString().
                        for (int dow = 0; dow < 7; ++dow)
                        {
                            DayOfWeek enumDOW = (DayOfWeek)dow;
                            comboBoxDayOfWeekMonth.Items.Add(enumDOW.ToString());
                        }
                        // Math.Min caps a larger stored value at the last item, e.g. 9 selects
                        // index 6, Saturday.
                        comboBoxDayOfWeekMonth.SelectedIndex = Math.Min(schedule.startDayOfTheWeek, comboBoxDayOfWeekMonth.Items.Count - 1);
                        break;
                    }
                case Model.ScheduleMode.Monthly:
                    {
                        labelBackupStarts.Visible = true;
                        textBoxBackupStarts.Visible = true;
                        showHourMinute = true;
                        labelDayOfWeekMonth.Visible = true;
                        comboBoxDayOfWeekMonth.Visible = true;
                        labelBackupLength.Visible = false;
                        comboBackupLength.Visible = false;
                        comboBoxDayOfWeekMonth.Items.Clear();
                        // The items show 1–31 but the index is zero-based, so startDayOfTheMonth 0
                        // is the 1st and 30 is the 31st.
                        for (int dom = 0; dom < 31; ++dom)
                        {
                            comboBoxDayOfWeekMonth.Items.Add((dom + 1).ToString());
                        }
                        // The same cap applies here, e.g. a stored 40 selects index 30, shown as
                        // "31".
                        comboBoxDayOfWeekMonth.SelectedIndex = Math.Min(schedule.startDayOfTheMonth, comboBoxDayOfWeekMonth.Items.Count - 1);
                        break;
                    }
            }

            if (showHourMinute)
            {
                // D2 pads both parts to two digits, e.g. hour 4 and minute 5 show as "04:05".
                textBoxBackupStarts.Text = String.Format("{0:D2}:{1:D2}", schedule.startHour, schedule.startMinute);
            }
        }

        /// <summary>
        /// The index is cast straight to ScheduleMode, so this relies on the item order set in the
        /// constructor. UpdateControls then shows the new mode's fields with that mode's stored
        /// values.
        /// </summary>
        private void comboScheduleMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            schedule.scheduleMode = (Model.ScheduleMode) comboScheduleMode.SelectedIndex;
            UpdateControls();
        }

        /// <summary>
        /// Commits the two fields that are read only here, the start time text and the day, then
        /// saves and closes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (textBoxBackupStarts.Visible)
            {
                // 4:15
                String str = textBoxBackupStarts.Text;
                // Text that does not split into exactly two parts, such as "415" or "4:15:00", is
                // ignored and the previous start time is kept.
                String[] split = str.Split(':');
                if (split.Length == 2)
                {
                    try
                    {
                        // Both parts are parsed before either is stored, so a bad part leaves
                        // the stored time unchanged.
                        int startHour = Convert.ToInt32(split[0]);
                        schedule.startMinute = Convert.ToInt32(split[1]);
                        schedule.startHour = startHour;
                    }
                    catch (FormatException)
                    {
                    }
                }
            }

            // Only the Weekly and Monthly modes show this combo, so it is read only in those
            // modes.
            if (comboBoxDayOfWeekMonth.Visible)
            {
                // The one combo serves both modes, so the mode decides which field gets the index.
                // For example, Monthly index 0 stores 0, meaning the 1st.
                if (schedule.scheduleMode == Model.ScheduleMode.Monthly)
                {
                    schedule.startDayOfTheMonth = comboBoxDayOfWeekMonth.SelectedIndex;
                }
                else
                {
                    schedule.startDayOfTheWeek = comboBoxDayOfWeekMonth.SelectedIndex;
                }
            }

            // This is the only call in this class that passes the edited schedule back to the
            // controller.
            BramevioController.Instance.SetSchedulingInfo(schedule);
            Close();
        }

        /// <summary>
        /// Closes without calling SetSchedulingInfo.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stores the length choice as soon as it changes, with index 0 becoming -1 for "until
        /// backup completes". In modes other than Hourly and Daily the combo is hidden and nothing
        /// is stored.
        /// </summary>
        private void comboBackupLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (schedule.scheduleMode == Model.ScheduleMode.Hourly)
            {
                if (comboBackupLength.SelectedIndex == 0)
                {
                    schedule.minutesToRunBackup = -1;
                }
                else
                {
                    // index 1 = 1 minute | index 2 = 2 minutes | etc...
                    schedule.minutesToRunBackup = comboBackupLength.SelectedIndex;
                }
            }
            else if (schedule.scheduleMode == Model.ScheduleMode.Daily)
            {
                if (comboBackupLength.SelectedIndex == 0)
                {
                    schedule.hoursToRunBackup = -1;
                }
                else
                {
                    // Indices 1 - 11 represent the hours the user selected
                    schedule.hoursToRunBackup = comboBackupLength.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// When disposing is true, the components container is released before the base class
        /// disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Creates the controls and applies their text, size and position from the form's resources
        /// by name through ComponentResourceManager. It also hooks up the handlers for the two
        /// combos and the two buttons. SuspendLayout and ResumeLayout hold layout back until all
        /// controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Scheduling));
            this.comboBoxDayOfWeekMonth = new ComboBox();
            this.groupBox5 = new GroupBox();
            this.comboBackupLength = new ComboBox();
            this.labelBackupLength = new Label();
            this.labelDayOfWeekMonth = new Label();
            this.textBoxBackupStarts = new TextBox();
            this.labelBackupStarts = new Label();
            this.comboScheduleMode = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxDayOfWeekMonth
            // 
            this.comboBoxDayOfWeekMonth.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDayOfWeekMonth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDayOfWeekMonth, "comboBoxDayOfWeekMonth");
            this.comboBoxDayOfWeekMonth.Name = "comboBoxDayOfWeekMonth";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.comboBackupLength);
            this.groupBox5.Controls.Add(this.labelBackupLength);
            this.groupBox5.Controls.Add(this.comboBoxDayOfWeekMonth);
            this.groupBox5.Controls.Add(this.labelDayOfWeekMonth);
            this.groupBox5.Controls.Add(this.textBoxBackupStarts);
            this.groupBox5.Controls.Add(this.labelBackupStarts);
            this.groupBox5.Controls.Add(this.comboScheduleMode);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // comboBackupLength
            // 
            this.comboBackupLength.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBackupLength.FormattingEnabled = true;
            resources.ApplyResources(this.comboBackupLength, "comboBackupLength");
            this.comboBackupLength.Name = "comboBackupLength";
            this.comboBackupLength.SelectedIndexChanged += new EventHandler(this.comboBackupLength_SelectedIndexChanged);
            // 
            // labelBackupLength
            // 
            resources.ApplyResources(this.labelBackupLength, "labelBackupLength");
            this.labelBackupLength.Name = "labelBackupLength";
            // 
            // labelDayOfWeekMonth
            // 
            resources.ApplyResources(this.labelDayOfWeekMonth, "labelDayOfWeekMonth");
            this.labelDayOfWeekMonth.Name = "labelDayOfWeekMonth";
            // 
            // textBoxBackupStarts
            // 
            resources.ApplyResources(this.textBoxBackupStarts, "textBoxBackupStarts");
            this.textBoxBackupStarts.Name = "textBoxBackupStarts";
            // 
            // labelBackupStarts
            // 
            resources.ApplyResources(this.labelBackupStarts, "labelBackupStarts");
            this.labelBackupStarts.Name = "labelBackupStarts";
            // 
            // comboScheduleMode
            // 
            this.comboScheduleMode.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboScheduleMode, "comboScheduleMode");
            this.comboScheduleMode.FormattingEnabled = true;
            this.comboScheduleMode.Name = "comboScheduleMode";
            this.comboScheduleMode.SelectedIndexChanged += new EventHandler(this.comboScheduleMode_SelectedIndexChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // Scheduling
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox5);
            this.Name = "Scheduling";
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
