/*
 * Opens PrintRangeForm modally, and once it is shown picks a page range of 2 to 3 through its
 * named controls and clicks OK. It then checks the dialog result, the mode and both page numbers.
 */
using System.Windows.Forms;
using Xunit;

namespace sytevik.Tests
{
    public class PrintRangeFormTests
    {
        [Fact]
        public void RangeChosenThroughOkButtonClosesWithOk()
        {
            using (var form = new PrintRangeForm(2, 5))
            {
                // Shown fires inside ShowDialog's modal loop, so the click closes the dialog and
                // lets ShowDialog return.
                form.Shown += (s, e) =>
                {
                    ((RadioButton)form.Controls["rbPageRange"]).Checked = true;
                    form.Controls["txtFrom"].Text = "2";
                    form.Controls["txtTo"].Text = "3";
                    ((Button)form.Controls["btnOk"]).PerformClick();
                };

                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(PrintRangeForm.PrintMode.PageRange, form.SelectedMode);
                Assert.Equal(2, form.FromPage);
                Assert.Equal(3, form.ToPage);
            }
        }
    }
}
