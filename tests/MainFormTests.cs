/*
 * Drives the real main window on its own STA thread and checks how loading exports, the media
 * filters and the search work together, reading and calling its private fields and methods by
 * reflection. WriteExport builds each input as an Android-style chat text plus one JPEG under the
 * shared data folder. RunShown creates the form, routes this thread's awaits back to it and waits
 * in Shown until the measuring view has its core before running a scenario. After the scenario the
 * form is closed, and any failure is rethrown on the test thread. Eventually polls a condition,
 * and Idle waits until no layout rebuild or archive load is running.
 */
using System;
using System.Collections.Generic;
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
        private static object Field(MainForm form, string name)
        {
            // GetField returns null for an unknown name, so a misspelled field fails here with a
            // NullReferenceException rather than an assertion.
            return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static object Call(MainForm form, string name, params object[] args)
        {
            // Invoke hands back the method's return value, so async methods give a Task that
            // callers cast and await, and void methods give null.
            return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static async Task Eventually(Func<bool> condition, string what)
        {
            // Polls 600 times, 100 ms apart, which gives a condition about a minute before the
            // wait fails.
            for (int i = 0; i < 600; i++)
            {
                if (condition())
                    return;
                // Awaiting instead of sleeping lets the form's message loop run between checks, so
                // the work being waited for can make progress.
                await Task.Delay(100);
            }
            // The message says which wait ran out, so a failed scenario shows which step hung.
            throw new TimeoutException(what);
        }

        private static Task Idle(MainForm form)
        {
            // Both flags must be false at the same moment, because a load can start a rebuild once
            // it has finished.
            return Eventually(() => !(bool)Field(form, "_isRebuildingLayout") && !(bool)Field(form, "_isLoadingArchive"), "layout rebuilt");
        }

        /// <summary>
        /// Writes an Android export: the texts in one minute, then a photo in the next.
        /// </summary>
        private static string WriteExport(string sender, string day, Color color, params string[] texts)
        {
            // A GUID-named folder under the shared data folder keeps exports apart when one test
            // writes several.
            string folder = Path.Combine(TestEnvironment.DataHome(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A day of "0312" gives "IMG-20240312-WA0001.jpg".
            string photo = "IMG-2024" + day + "-WA0001.jpg";
            using (var bitmap = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(Path.Combine(folder, photo), ImageFormat.Jpeg);
            }
            // A day of "0312" becomes "12-03-2024 ", which is the day-month-year start of an
            // Android line.
            string date = day.Substring(2) + "-" + day.Substring(0, 2) + "-2024 ";
            File.WriteAllLines(Path.Combine(folder, "_chat.txt"),
                texts.Select(text => date + "09:00 - " + sender + ": " + text)
                    .Concat(new[] { date + "09:01 - " + sender + ": " + photo + " (file attached)" }));
            return folder;
        }

        /// <summary>
        /// Only Post is overridden, so awaited continuations are queued onto the form's thread,
        /// while Send keeps the base behaviour of running on the caller's thread.
        /// </summary>
        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control _form;

            public FormContext(Control form)
            {
                _form = form;
            }

            public override void Post(SendOrPostCallback d, object? state)
            {
                // BeginInvoke needs the form's window handle, which is why the handle is created
                // before this context is installed.
                _form.BeginInvoke(d, state);
            }
        }

        private static void RunShown(Func<MainForm, Task> scenario)
        {
            // Set on the form's thread and read after Join, so an exception in the scenario
            // reaches the test thread.
            Exception? failure = null;
            var thread = new Thread(() =>
            {
                using (var form = new MainForm())
                {
                    // Mono's WindowsFormsSynchronizationContext posts through one control for the
                    // whole process, made on the first thread that used Windows Forms; this
                    // thread's awaits come back here through the form instead.
                    _ = form.Handle;
                    SynchronizationContext.SetSynchronizationContext(new FormContext(form));
                    // The handler is async void, so every exception has to be caught inside it or
                    // it would not reach the test.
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
                            // Closing in finally ends Application.Run whether the scenario passed
                            // or failed, which lets the thread finish and Join return.
                            form.Close();
                        }
                    };
                    // Runs the message loop on this thread until the form closes.
                    Application.Run(form);
                }
            });
            // Windows Forms needs a single-threaded apartment, and the apartment must be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Four minutes covers startup plus several one-minute waits; if Join times out, the
            // test fails without waiting longer.
            Assert.True(thread.Join(TimeSpan.FromMinutes(4)), "the main window did not finish");
            // Wrapping the failure keeps its stack as the inner exception.
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        [Fact]
        public void TileOfNewArchiveOpensItsMessageAndFilterChosenDuringMeasuringGetsItsOwnLayout()
        {
            // Past the expiry date the startup check refuses to start, so the window has nothing
            // to test.
            if (TestEnvironment.PastExpiryDate)
                return;

            // Two exports from different senders and days, each with one "Hallo" text and one
            // photo.
            string first = WriteExport("Anna", "0312", Color.Red, "Hallo");
            string second = WriteExport("Carla", "0401", Color.Blue, "Hallo");

            RunShown(async form =>
            {
                await (Task)Call(form, "LoadArchiveFromFolderAsync", first);
                ((Button)Field(form, "btnFilterPhotos")).PerformClick();
                // Waits for the Photos layout of the first archive to finish.
                await Idle(form);

                // Loaded while Photos is shown: the chat layout is only built on the way back.
                await (Task)Call(form, "LoadArchiveFromFolderAsync", second);
                ((TextBox)Field(form, "txtSearch")).Text = "hallo";
                // Refers to the second archive, loaded while Photos stayed selected.
                var messages = (List<ChatMessage>)Field(form, "_messages");
                // With search "hallo" and Photos selected, exactly one tile is expected: the photo
                // of the second archive.
                var tile = ((List<ChatMedia>)Field(form, "_filteredMediaItems")).Single();
                ChatMessage expected = messages.Single(m => m.MessageId == tile.MessageId);

                // Opening the tile should switch to the chat view and jump to the page that holds
                // its message.
                Call(form, "OpenMessageFromMedia", tile.MessageId);
                await Eventually(() =>
                {
                    // The check compares by reference, so a message from the first archive with
                    // the same id would not pass.
                    var layout = (PageLayoutEngine.LayoutResult)Field(form, "_messageLayout");
                    int page = (int)Field(form, "_currentPage");
                    return !(bool)Field(form, "_isRebuildingLayout") && layout.Pages.Count >= page &&
                        layout.Pages[page - 1].AllItems.Any(item => ReferenceEquals(item.SourceMessage, expected));
                }, "the tile's own message on the shown chat page");
                // Only one page holds a "hallo" hit.
                Assert.Single((List<int>)Field(form, "_searchResultPages"));

                // Videos chosen while All is still measuring gets a layout of its own (none here).
                ((Button)Field(form, "btnFilterAll")).PerformClick();
                ((Button)Field(form, "btnFilterVideos")).PerformClick();
                // Choosing All and then Videos straight away should end in its own empty Videos
                // layout once the rebuild finishes, because neither export has a video.
                await Eventually(() => !(bool)Field(form, "_isRebuildingLayout") &&
                    ((PageLayoutEngine.LayoutResult)Field(form, "_mediaLayout")).Pages.Sum(p => p.AllItems.Count) == 0,
                    "an empty Videos layout");
            });
        }

        [Fact]
        public void MessagesOfOneMinuteKeepFileOrderAndNextGoesToTheFirstHitPage()
        {
            if (TestEnvironment.PastExpiryDate)
                return;

            // 120 texts in one minute: 1 to 60 start with "Hallo", 61 to 120 with "zoekwoord"; the
            // photo follows a minute later.
            string export = WriteExport("Anna", "0312", Color.Red,
                Enumerable.Range(1, 120).Select(i => (i <= 60 ? "Hallo " : "zoekwoord ") + i).ToArray());

            RunShown(async form =>
            {
                await (Task)Call(form, "LoadArchiveFromFolderAsync", export);
                var messages = (List<ChatMessage>)Field(form, "_messages");
                var shown = (List<ChatMessage>)Field(form, "_filteredMessages");
                // Texts of the same minute must appear in the order they have in the file.
                Assert.Equal(messages.Select(m => m.Text), shown.Select(m => m.Text));

                ((TextBox)Field(form, "txtSearch")).Text = "zoekwoord";
                var hits = (List<int>)Field(form, "_searchResultPages");
                // The first 60 messages are expected to fill page 1, so every hit lies on a later
                // page.
                Assert.True(hits.Count >= 2 && !hits.Contains(1), "hits on later pages only: " + string.Join(",", hits));

                ((Button)Field(form, "btnSearchNext")).PerformClick();
                // From page 1, Next should jump to the lowest hit page.
                Assert.Equal(hits[0], (int)Field(form, "_currentPage"));
            });
        }
    }
}
