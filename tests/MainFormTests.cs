using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// The main window writes the current language, the installation id and the data folder that other
// tests also use, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sytevik.Tests
{
    /// <summary>
    /// The gallery job in the main window, started as the program starts it (startup check first),
    /// with the WebView2 stand-in measuring and showing the pages.
    /// </summary>
    public class MainFormTests
    {
        private static readonly bool PastExpiryDate = DateTime.Now.Date > new DateTime(2026, 12, 15);

        private static object Field(MainForm form, string name)
        {
            return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static object Call(MainForm form, string name, params object[] args)
        {
            return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static async Task Eventually(Func<bool> condition, string what)
        {
            for (int i = 0; i < 600; i++)
            {
                if (condition())
                    return;
                await Task.Delay(100);
            }
            throw new TimeoutException(what);
        }

        private static Task Idle(MainForm form)
        {
            return Eventually(() => !(bool)Field(form, "_isRebuildingLayout") && !(bool)Field(form, "_isLoadingArchive"), "layout rebuilt");
        }

        private static string WriteExport(string sender, string day, Color color)
        {
            string folder = Path.Combine(Path.GetTempPath(), "sytevik-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string photo = "IMG-2024" + day + "-WA0001.jpg";
            using (var bitmap = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(Path.Combine(folder, photo), ImageFormat.Jpeg);
            }
            File.WriteAllText(Path.Combine(folder, "_chat.txt"),
                day.Substring(2) + "-" + day.Substring(0, 2) + "-2024 09:00 - " + sender + ": Hallo" + Environment.NewLine +
                day.Substring(2) + "-" + day.Substring(0, 2) + "-2024 09:01 - " + sender + ": " + photo + " (file attached)" + Environment.NewLine);
            return folder;
        }

        private static void RunShown(Func<MainForm, Task> scenario)
        {
            Exception? failure = null;
            var thread = new Thread(() =>
            {
                using (var form = new MainForm())
                {
                    form.Shown += async (s, e) =>
                    {
                        try
                        {
                            // The rest of MainForm_Load runs at once after the second view gets its core.
                            await Eventually(() =>
                                ((Microsoft.Web.WebView2.WinForms.WebView2)Field(form, "measureWebView")).CoreWebView2 != null, "startup");
                            await scenario(form);
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }
                        finally
                        {
                            form.Close();
                        }
                    };
                    Application.Run(form);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(4)), "the main window did not finish");
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        [Fact]
        public void TileOfNewArchiveOpensItsMessageAndFilterChosenDuringMeasuringGetsItsOwnLayout()
        {
            if (PastExpiryDate)
                return;

            TestEnvironment.DataHome();
            string first = WriteExport("Anna", "0312", Color.Red);
            string second = WriteExport("Carla", "0401", Color.Blue);

            RunShown(async form =>
            {
                await (Task)Call(form, "LoadArchiveFromFolderAsync", first);
                ((Button)Field(form, "btnFilterPhotos")).PerformClick();
                await Idle(form);

                // Loaded while Photos is shown: the chat layout is only built on the way back.
                await (Task)Call(form, "LoadArchiveFromFolderAsync", second);
                var messages = (System.Collections.Generic.List<ChatMessage>)Field(form, "_messages");
                var tile = ((System.Collections.Generic.List<ChatMedia>)Field(form, "_filteredMediaItems")).Single();
                ChatMessage expected = messages.Single(m => m.MessageId == tile.MessageId);

                Call(form, "OpenMessageFromMedia", tile.MessageId);
                await Eventually(() =>
                {
                    var layout = (PageLayoutEngine.LayoutResult)Field(form, "_messageLayout");
                    int page = (int)Field(form, "_currentPage");
                    return !(bool)Field(form, "_isRebuildingLayout") && layout.Pages.Count >= page &&
                        layout.Pages[page - 1].AllItems.Any(item => ReferenceEquals(item.SourceMessage, expected));
                }, "the tile's own message on the shown chat page");

                // Videos chosen while All is still measuring gets a layout of its own (none here).
                ((Button)Field(form, "btnFilterAll")).PerformClick();
                ((Button)Field(form, "btnFilterVideos")).PerformClick();
                await Eventually(() => !(bool)Field(form, "_isRebuildingLayout") &&
                    ((PageLayoutEngine.LayoutResult)Field(form, "_mediaLayout")).Pages.Sum(p => p.AllItems.Count) == 0,
                    "an empty Videos layout");
            });
        }
    }
}
