/*
 * Opens the main form and checks the names of the left panel's buttons and the items of each
 * section. Clicking a left-panel button must show that section alone, with Crypt shown first. Exit
 * must hide the form.
 */
using System.Linq;
using System.Windows.Forms;
using LordeNix.MainForm;
using Xunit;

namespace LordeNix.Tests
{
    public class MainWindowTests
    {
        static string[] ItemNames(Control section)
        {
            return ((Section)section).Items.Select(i => i.Name).ToArray();
        }

        [Fact]
        public void MainWindow_ShowsItsSections_AndTheLeftPanelSwitchesThem()
        {
            using (System.Windows.Forms.Form form = new LordeNix.MainForm.Form())
            {
                form.Show();
                Application.DoEvents();
                Control left = UiDriver.Find(form, "LeftPanel");
                Assert.Equal(new[] { "Crypt", "Sign", "Help", "Exit" }, left.Controls.Cast<Control>().Select(c => c.Name));
                Control crypt = UiDriver.Find(form, "Section_Crypt"), sign = UiDriver.Find(form, "Section_Sign"), help = UiDriver.Find(form, "Section_Help");
                Assert.Equal(new[] { "Encrypt", "Decrypt" }, ItemNames(crypt));
                Assert.Equal(new[] { "Sign", "Verify", "AddSign", "CoSign", "DeleteSign" }, ItemNames(sign));
                Assert.Equal(new[] { "About", "Licenses", "Update", "Settings" }, ItemNames(help));
                Assert.True(crypt.Visible && !sign.Visible && !help.Visible);

                UiDriver.Click(UiDriver.Find(left, "Sign"));
                Assert.True(!crypt.Visible && sign.Visible && !help.Visible);
                UiDriver.Click(UiDriver.Find(left, "Help"));
                Assert.True(!crypt.Visible && !sign.Visible && help.Visible);

                UiDriver.Click(UiDriver.Find(left, "Exit"));
                // After Exit the form is no longer visible; the using block still disposes it.
                Assert.False(form.Visible);
            }
        }
    }
}
