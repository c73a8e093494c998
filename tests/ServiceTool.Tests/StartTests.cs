using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceTool.Tests
{
    public class StartTests
    {
        private readonly ITestOutputHelper _output;

        public StartTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public void StartOpensTheWindowWithItsColumnsAndStatus()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var widths = host.Get(ui => string.Join(",", ui._listView.Columns.Cast<ColumnHeader>().Select(c => c.Text + ":" + c.Width)));
                _output.WriteLine(widths);
                _output.WriteLine(host.Get(ui => { ui._listView.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent); var a = ui._listView.Columns[1].Width; ui._listView.Columns[1].Width = 100; ui._listView.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent); return a + " " + ui._listView.Columns[1].Width + " created=" + ui._listView.IsHandleCreated + " items=" + ui._listView.Items.Count + " view=" + ui._listView.View + " sub=" + string.Join("|", ui._listView.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text == null ? "NULL" : x.Text)); }));
                Assert.Equal("Found 7 Devices.", host.Get(ui => ui.ToolStripStatusLabel_Status.Text));
            }
        }
    }
}
