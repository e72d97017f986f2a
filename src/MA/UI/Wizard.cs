using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MA.Model;
using MA.Model.Network;

namespace MA.UI
{
    /// <summary>
    /// Sets up the account (an existing login, a scratch card or a free trial) and the folders to
    /// back up. Each account is checked with the service before it is kept; Finish saves the
    /// configuration. Cancelled stays true unless Finish is pressed.
    /// </summary>
    class Wizard : Form
    {
        /// <summary>
        /// True makes the wizard start on the account choice. It is set from invokedOnStartup but
        /// is public so a caller can force it.
        /// </summary>
        public bool ForcePromptLoginInfo;
        public bool InvokedOnStartup;
        /// <summary>
        /// Only Finish sets this false; Cancel, Escape and the title bar close all leave it true.
        /// </summary>
        public bool Cancelled = true;

        private Panel pageChoice = new Panel();
        private RadioButton radioLogin = new RadioButton();
        private RadioButton radioScratchcard = new RadioButton();
        private RadioButton radioFreeTrial = new RadioButton();
        private WizardLoginPage pageLogin;
        private WizardScratchcardPage pageScratchcard;
        private Panel pageFolders = new Panel();
        private TreeView treeFolders = new TreeView();
        private FileSystemTreeView fileSystemTreeView = new FileSystemTreeView();
        /// <summary>
        /// Set once the tree is filled, so going back and forth keeps the user's choices and Finish
        /// knows whether the tree holds anything to read.
        /// </summary>
        private bool foldersPopulated;
        private Panel currentPage;
        private IWizardLoginCredentials credentialsPage;
        private Label labelMessage = new Label();
        private Button buttonBack = new Button();
        private Button buttonNext = new Button();
        private Button buttonCancel = new Button();

        public Wizard(bool invokedOnStartup)
        {
            InvokedOnStartup = invokedOnStartup;
            ForcePromptLoginInfo = invokedOnStartup;
            Text = ResourceText.ProgramName + " - " + ResourceText.Configuration;
            ClientSize = new Size(520, 420);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;

            AddOption(radioLogin, "radioLogin", ResourceText.WizardHaveAccount, 20);
            AddOption(radioScratchcard, "radioScratchcard", ResourceText.WizardHaveScratchcard, 60);
            AddOption(radioFreeTrial, "radioFreeTrial", ResourceText.WizardFreeTrial, 100);
            radioLogin.Checked = true;
            pageLogin = new WizardLoginPage(this);
            pageScratchcard = new WizardScratchcardPage(this);

            Label labelFolders = new Label();
            labelFolders.Text = ResourceText.WizardChooseFolders;
            labelFolders.SetBounds(0, 0, 480, 20);
            treeFolders.Name = "treeFolders";
            treeFolders.SetBounds(0, 24, 496, 300);
            pageFolders.Controls.Add(labelFolders);
            pageFolders.Controls.Add(treeFolders);
            fileSystemTreeView.TreeView = treeFolders;

            // All pages share the same bounds and lie on top of each other; ShowPage keeps exactly
            // one visible.
            foreach (Panel page in new Panel[] { pageChoice, pageLogin, pageScratchcard, pageFolders })
            {
                page.SetBounds(12, 12, 496, 330);
                page.Visible = false;
                Controls.Add(page);
            }
            labelMessage.Name = "labelMessage";
            labelMessage.ForeColor = Color.Red;
            labelMessage.SetBounds(12, 348, 496, 20);
            Controls.Add(labelMessage);
            AddButton(buttonBack, "buttonBack", ResourceText.WizardBack, 265, Back);
            AddButton(buttonNext, "buttonNext", ResourceText.WizardNext, 346, Next);
            AddButton(buttonCancel, "buttonCancel", ResourceText.WizardCancel, 433, delegate { Close(); });
            CancelButton = buttonCancel;
        }

        private void AddOption(RadioButton radio, string name, string text, int top)
        {
            radio.Name = name;
            radio.Text = text;
            radio.SetBounds(20, top, 400, 24);
            pageChoice.Controls.Add(radio);
        }

        private void AddButton(Button button, string name, string text, int left, EventHandler click)
        {
            button.Name = name;
            button.Text = text;
            button.SetBounds(left, 380, 75, 26);
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>
        /// Opened from the program, the account is kept as it is and the wizard starts on the
        /// folders; on a first start it starts with the account.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowPage(ForcePromptLoginInfo ? pageChoice : pageFolders);
        }

        private void ShowPage(Panel page)
        {
            if (currentPage != null)
                currentPage.Visible = false;
            currentPage = page;
            page.Visible = true;
            // Clears a message left by the previous page.
            labelMessage.Text = "";
            // The folder tree is built from the saved folders on the first visit only.
            if (page == pageFolders && !foldersPopulated)
            {
                foldersPopulated = true;
                ImageList images = new ImageList();
                images.Images.Add(Properties.Resources.ImageEmpty);
                images.Images.Add(Properties.Resources.ImageEmpty);
                BackupFoldersMap foldersToBackup = new BackupFoldersMap();
                foldersToBackup.AddRange(Configuration.Instance.FoldersToBackup);
                BackupFoldersMap foldersToExclude = new BackupFoldersMap();
                foldersToExclude.AddRange(Configuration.Instance.ExcludeFolders);
                fileSystemTreeView.Populate(foldersToBackup, foldersToExclude, images);
            }
            // The choice page is the first step, so Back has nowhere to go from it.
            buttonBack.Enabled = page != pageChoice;
            buttonNext.Text = page == pageFolders ? ResourceText.WizardFinish : ResourceText.WizardNext;
        }

        internal void ShowMessage(string message)
        {
            labelMessage.Text = message;
        }

        /// <summary>
        /// Keeps the window alive while a request to the service runs on its own thread.
        /// </summary>
        internal void WaitFor(Func<bool> done)
        {
            ShowMessage(ResourceText.WizardChecking);
            // Disabling the form while DoEvents pumps messages stops a second Next or Back from
            // starting another request inside this loop.
            Enabled = false;
            while (!done())
            {
                Application.DoEvents();
                // The sleep keeps the loop from spinning a processor core while it waits.
                Thread.Sleep(50);
            }
            Enabled = true;
            ShowMessage("");
        }

        private void Back(object sender, EventArgs e)
        {
            // Back from the folders returns to whichever credentials page passed. When the wizard
            // started on the folders no page has passed, and Back goes to the choice page.
            if (currentPage == pageFolders && credentialsPage != null)
                ShowPage((Panel)credentialsPage);
            else
                ShowPage(pageChoice);
        }

        private void Next(object sender, EventArgs e)
        {
            if (currentPage == pageChoice)
            {
                // A free trial fetches a code, then continues on the scratch card page with it
                // filled in. If the fetch fails, the wizard stays on the choice page with the
                // message shown.
                if (radioLogin.Checked)
                    ShowPage(pageLogin);
                else if (radioScratchcard.Checked || GetFreeTrialCode())
                    ShowPage(pageScratchcard);
            }
            else if (currentPage == pageLogin || currentPage == pageScratchcard)
            {
                if (currentPage == pageLogin ? pageLogin.Check() : pageScratchcard.Check())
                {
                    // Only a page whose Check passed becomes the one whose credentials Finish
                    // stores.
                    credentialsPage = (IWizardLoginCredentials)currentPage;
                    ShowPage(pageFolders);
                }
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// A free trial is a scratch card the service gives: it is registered like any other.
        /// </summary>
        private bool GetFreeTrialCode()
        {
            FreeTrialGetScratchcode trial = new FreeTrialGetScratchcode();
            trial.Get();
            WaitFor(delegate { return trial.Completed; });
            trial.Dispose();
            Dictionary<WebserviceRequestPoster.ServerResponseParameter, string> reply = WebserviceRequestPoster.ParseResponse(trial.Response);
            // A reply without a scratch code is reported as a network failure, whatever else it
            // holds.
            if (!reply.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.ScratchCode))
            {
                ShowMessage(ResourceText.FailedLoginNetworkDown);
                return false;
            }
            pageScratchcard.Code = reply[WebserviceRequestPoster.ServerResponseParameter.ScratchCode];
            return true;
        }

        private void Finish()
        {
            // When no credentials page has passed, the saved user name and password are left as
            // they are.
            if (credentialsPage != null)
                credentialsPage.SetCredentials();
            BackupFoldersMap foldersToBackup = Configuration.Instance.FoldersToBackup;
            BackupFoldersMap foldersToExclude = Configuration.Instance.ExcludeFolders;
            // If the folder page was never shown, the saved folder lists are written back
            // unchanged.
            if (foldersPopulated)
                fileSystemTreeView.AcquireCustomFolders(ref foldersToBackup, ref foldersToExclude);
            Configuration.Instance.FoldersToBackup = foldersToBackup;
            Configuration.Instance.ExcludeFolders = foldersToExclude;
            Configuration.Instance.Serialize();
            // Set before Close so handlers of the closing events already see the wizard as
            // finished.
            Cancelled = false;
            Close();
        }
    }

    /// <summary>
    /// An existing account: kept only after the service accepted its user name and password.
    /// </summary>
    class WizardLoginPage : Panel, IWizardLoginCredentials
    {
        private Wizard wizard;
        private TextBox textUserName = new TextBox();
        private TextBox textPassword = new TextBox();

        public WizardLoginPage(Wizard wizard)
        {
            this.wizard = wizard;
            AddField(this, ResourceText.WizardUserName, textUserName, "textUserName", 20);
            AddField(this, ResourceText.WizardPassword, textPassword, "textPassword", 60);
            textPassword.UseSystemPasswordChar = true;
            // Prefilled from the configuration so a saved account can be checked again without
            // retyping.
            textUserName.Text = Configuration.Instance.UserName;
            textPassword.Text = Configuration.Instance.PassWord;
        }

        internal static void AddField(Panel page, string text, TextBox textBox, string name, int top)
        {
            Label label = new Label();
            label.Text = text;
            // The label sits 3 pixels lower than its box so the two texts line up.
            label.SetBounds(20, top + 3, 150, 20);
            textBox.Name = name;
            textBox.SetBounds(180, top, 250, 24);
            page.Controls.Add(label);
            page.Controls.Add(textBox);
        }

        public bool Check()
        {
            CheckLogin checkLogin = new CheckLogin();
            checkLogin.Check(textUserName.Text, textPassword.Text);
            wizard.WaitFor(delegate { return checkLogin.CheckCompleted; });
            checkLogin.Dispose();
            if (checkLogin.CheckResult)
                return true;
            // An account problem reported by the service takes precedence; with none, the failure
            // is shown as the network being down.
            wizard.ShowMessage(checkLogin.ProblemWithUserAccount != UserAuthError.UserAuthErrorNoError ?
                EventLog.GetUserAccountProblemDescription(checkLogin.ProblemWithUserAccount) : ResourceText.FailedLoginNetworkDown);
            return false;
        }

        public void SetCredentials()
        {
            Configuration.Instance.UserName = textUserName.Text;
            Configuration.Instance.PassWord = textPassword.Text;
        }
    }

    /// <summary>
    /// A scratch card: checked, then registered with the user name and password the user chose
    /// (or new ones the service makes); the service's answer is what is kept.
    /// </summary>
    class WizardScratchcardPage : Panel, IWizardLoginCredentials
    {
        private Wizard wizard;
        private TextBox textCode = new TextBox();
        private TextBox textUserName = new TextBox();
        private TextBox textPassword = new TextBox();
        private string userName;
        private string password;

        public WizardScratchcardPage(Wizard wizard)
        {
            this.wizard = wizard;
            WizardLoginPage.AddField(this, ResourceText.WizardScratchcardCode, textCode, "textCode", 20);
            Label hint = new Label();
            hint.Text = ResourceText.WizardNewAccountHint;
            hint.SetBounds(20, 60, 460, 36);
            Controls.Add(hint);
            WizardLoginPage.AddField(this, ResourceText.WizardUserName, textUserName, "textNewUserName", 100);
            WizardLoginPage.AddField(this, ResourceText.WizardPassword, textPassword, "textNewPassword", 140);
            textPassword.UseSystemPasswordChar = true;
        }

        /// <summary>
        /// Write-only: it fills in the code fetched for a free trial.
        /// </summary>
        public string Code
        {
            set { textCode.Text = value; }
        }

        public bool Check()
        {
            CheckLoginScratchcard checkCard = new CheckLoginScratchcard();
            checkCard.Check(textCode.Text);
            wizard.WaitFor(delegate { return checkCard.CheckCompleted; });
            checkCard.Dispose();
            // The card is checked first, so a used or invalid card is reported before any account
            // is registered.
            if (!checkCard.CheckResult)
            {
                wizard.ShowMessage(checkCard.ScratchcardAlreadyUsed ? ResourceText.ScratchcardAlreadyUsed : ResourceText.ScratchcardNotValid);
                return false;
            }
            RegisterorLoginScratchcard register = new RegisterorLoginScratchcard();
            register.Check(textCode.Text, textUserName.Text, textPassword.Text);
            wizard.WaitFor(delegate { return register.CheckCompleted; });
            register.Dispose();
            if (!register.CheckResult)
            {
                wizard.ShowMessage(register.UsernameAlreadyInUse ? ResourceText.UsernameAlreadyInUse : ResourceText.ScratchcardNotValid);
                return false;
            }
            // The service's user name and password are kept, not the typed ones.
            userName = register.ReturnedUsername;
            password = register.ReturnedPassword;
            return true;
        }

        /// <summary>
        /// Only meaningful after Check returned true; before that both values are null.
        /// </summary>
        public void SetCredentials()
        {
            Configuration.Instance.UserName = userName;
            Configuration.Instance.PassWord = password;
        }
    }
}
