using System.Linq;
using System.Windows.Forms;
using Ui;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsListCheckboxAndButtons()
        {
            // As Program.Main does before it runs the window.
            Application.EnableVisualStyles();
            using (var form = new MainForm())
            {
                Assert.NotNull(form.Icon);
                Assert.True(form.Controls.OfType<ListBox>().Single().AllowDrop);
                var deleteRow = form.Controls.OfType<CheckBox>().Single();
                Assert.Equal("空白行削除", deleteRow.Text);
                Assert.True(deleteRow.Checked);
                var buttons = form.Controls.OfType<Button>().Select(b => b.Text).OrderBy(t => t).ToArray();
                Assert.Equal(new[] { "Trim", "終了" }, buttons);
            }
        }
    }
}
