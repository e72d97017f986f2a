using System;
using System.Windows.Forms;
using MA.Model;
using MA.Model.Network;
using MA.UI;
using Xunit;

namespace MA.Tests
{
    [Collection("Program")]
    public class WizardTests : IDisposable
    {
        private ProgramFixture program;

        public WizardTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs after every test. It puts back
        /// the unexpired tester account and saves it, so the next test starts logged in.
        /// </summary>
        public void Dispose()
        {
            StandIn.Post("/_test/account", "un=tester&pw=secret&expired=0");
            Configuration.Instance.UserName = "tester";
            Configuration.Instance.PassWord = "secret";
            Configuration.Instance.Serialize();
        }

        static Control Find(Control parent, string name)
        {
            // Throws when no control has the name, so a renamed control fails the test at once.
            return parent.Controls.Find(name, true)[0];
        }

        static void Click(Control parent, string name)
        {
            ((Button)Find(parent, name)).PerformClick();
        }

        [Fact]
        public void LoginStepRefusesAWrongPasswordAndKeepsARightOne()
        {
            StandIn.Post("/_test/account", "un=wizard&pw=right");
            string steps = program.OnUI(delegate
            {
                Wizard wizard = new Wizard(true);
                wizard.Show();
                Click(wizard, "buttonNext");
                Find(wizard, "textUserName").Text = "wizard";
                Find(wizard, "textPassword").Text = "wrong";
                Click(wizard, "buttonNext");
                // After the refusal the password box must stay visible, which the expected "|True"
                // checks.
                string refused = Find(wizard, "labelMessage").Text + "|" + Find(wizard, "textPassword").Visible;
                Find(wizard, "textPassword").Text = "right";
                Click(wizard, "buttonNext");
                string folders = Find(wizard, "treeFolders").Visible.ToString();
                Click(wizard, "buttonNext");
                return refused + "|" + folders + "|" + wizard.Cancelled;
            });
            Assert.Equal(EventLog.GetUserAccountProblemDescription(UserAuthError.UserAuthErrorPasswordNotValid) + "|True|True|False", steps);
            // Reloading shows that the wizard saved the accepted credentials and kept none of the
            // refused ones.
            Configuration.Instance.DeSerialize();
            Assert.Equal("wizard", Configuration.Instance.UserName);
            Assert.Equal("right", Configuration.Instance.PassWord);
        }

        [Fact]
        public void ScratchcardKeepsTheReturnedAccount()
        {
            // The random suffix keeps the card code and user name apart from those of earlier
            // runs.
            string user = "card" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // paid=0 is what makes IsTrialUser true below.
            StandIn.Post("/_test/card", "code=CARD-" + user + "&paid=0");
            bool cancelled = program.OnUI(delegate
            {
                Wizard wizard = new Wizard(true);
                wizard.Show();
                ((RadioButton)Find(wizard, "radioScratchcard")).Checked = true;
                Click(wizard, "buttonNext");
                Find(wizard, "textCode").Text = "CARD-" + user;
                Find(wizard, "textNewUserName").Text = user;
                Find(wizard, "textNewPassword").Text = "card password";
                Click(wizard, "buttonNext");
                Click(wizard, "buttonNext");
                return wizard.Cancelled;
            });
            Assert.False(cancelled);
            Assert.Equal(user, Configuration.Instance.UserName);
            Assert.Equal("card password", Configuration.Instance.PassWord);
            Assert.True(Configuration.Instance.IsTrialUser);
        }

        [Fact]
        public void ExpiredAccountShowsTheAccountProblemPanel()
        {
            // Dispose sets expired back to 0 after this test.
            StandIn.Post("/_test/account", "un=tester&pw=secret&expired=1");
            Configuration.Instance.UserName = "tester";
            Configuration.Instance.PassWord = "secret";
            program.OnUI(delegate { program.Controller.ShowForm(); });
            // Called off the UI thread. The panel updates later, so it is polled with a limit of
            // 20.
            program.Controller.CheckLoginState();
            string expected = EventLog.GetUserAccountProblemDescription(UserAuthError.UserAuthErrorAccountExpired);
            Assert.True(ProgramFixture.WaitFor(delegate
            {
                return program.OnUI(delegate
                {
                    Form1 form = program.Controller.mainForm;
                    return ProgramFixture.Field<Label>(form, "labelSubscriptionExpired").Text == expected &&
                        ProgramFixture.Field<Panel>(form, "panelAccountExpired").Visible &&
                        ProgramFixture.Field<Button>(form, "buttonRenewAccount").Text == ResourceText.TrialVersion;
                });
            }, 20));
        }
    }
}
