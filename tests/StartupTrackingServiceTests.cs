/*
 * Runs the startup check against the local MariaDB database, using the connection string decrypted
 * from the resources. The constructor first points the data folder at the test folder and deletes
 * the saved installation id and trial start, so the service treats each test as a first start.
 * StartAsync builds a fresh service and runs the check. QueryAsync runs one statement with an @id
 * parameter, both to read counters and to change rows directly. Past the expiry date, every start
 * is expected to be refused as UnsupportedVersion, so most tests stop early then.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using Xunit;

namespace sytevik.Tests
{
    /// <summary>
    /// The startup job against the local MariaDB database that scripts/setup.sh prepares. Each
    /// test starts as a fresh installation.
    /// </summary>
    public class StartupTrackingServiceTests
    {
        /// <summary>
        /// xunit creates a new instance for each test, so the string is decrypted once per test.
        /// </summary>
        private readonly string _connectionString =
            ConnectionStringProtector.Decrypt(Properties.Resources.StartupTrackingConnectionStringEncrypted);

        public StartupTrackingServiceTests()
        {
            // Must run before GetAppFolder, so the app folder lies under the test data folder and
            // not in the user's own.
            TestEnvironment.DataHome();
            string appFolder = new InstallationIdentityService().GetAppFolder();
            File.Delete(Path.Combine(appFolder, "installation-id.txt"));
            File.Delete(Path.Combine(appFolder, "trial-start.txt"));
        }

        private Task<StartupCheckResult> StartAsync(string? connectionString = null)
        {
            // With no argument the service uses the local database, and a string passed in
            // replaces it.
            var service = new StartupTrackingService(connectionString ?? _connectionString, new InstallationIdentityService());
            // Every start uses the same language and country.
            return service.CheckAndRegisterStartupAsync(AppLanguage.Dutch, "Netherlands");
        }

        /// <summary>
        /// Also used for UPDATE statements, whose scalar result is ignored.
        /// </summary>
        private async Task<object?> QueryAsync(string sql, int id)
        {
            using (var connection = new MySqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var command = new MySqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return await command.ExecuteScalarAsync();
                }
            }
        }

        [Fact]
        public async Task ResourceDecryptsToConnectionStringOfLocalDatabase()
        {
            using (var connection = new MySqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                // Confirms that the decrypted string names the sytevik database.
                Assert.Equal("sytevik", connection.Database);
            }
        }

        [Fact]
        public async Task FirstStartRegistersUserAndSessionAndSecondStartCountsUp()
        {
            StartupCheckResult first = await StartAsync();

            // Past the expiry date, even the first start is refused.
            if (TestEnvironment.PastExpiryDate)
            {
                Assert.False(first.AllowStartup);
                Assert.Equal(StartupBlockReason.UnsupportedVersion, first.BlockReason);
                return;
            }

            Assert.True(first.AllowStartup);
            Assert.True(first.DatabaseAvailable);
            // A fresh installation gets a 30-day trial.
            Assert.Equal(30, first.DaysRemaining);
            Assert.True(first.SessionId > 0);

            StartupCheckResult second = await StartAsync();

            // The second start keeps the user but opens a new session, which makes both the
            // startups counter and the session rows 2.
            Assert.Equal(first.UserId, second.UserId);
            Assert.NotEqual(first.SessionId, second.SessionId);
            Assert.Equal(2, Convert.ToInt32(await QueryAsync("SELECT startups FROM chatexport_users WHERE userid = @id", first.UserId)));
            Assert.Equal(2, Convert.ToInt32(await QueryAsync("SELECT COUNT(*) FROM chatexport_sessions WHERE userid = @id", first.UserId)));
        }

        [Fact]
        public async Task StatusOneBlocksAsUnsupportedVersionWithoutNewSession()
        {
            StartupCheckResult first = await StartAsync();
            if (TestEnvironment.PastExpiryDate)
                return;

            // Setting status to 1 directly in the database marks this user as blocked.
            await QueryAsync("UPDATE chatexport_users SET status = 1 WHERE userid = @id", first.UserId);
            StartupCheckResult blocked = await StartAsync();

            Assert.False(blocked.AllowStartup);
            Assert.Equal(StartupBlockReason.UnsupportedVersion, blocked.BlockReason);
            // A blocked start must not add a session, so the count stays at the first start's one.
            Assert.Equal(1, Convert.ToInt32(await QueryAsync("SELECT COUNT(*) FROM chatexport_sessions WHERE userid = @id", first.UserId)));
        }

        [Fact]
        public async Task TrialStartOver30DaysBackBlocksAsTrialExpired()
        {
            StartupCheckResult first = await StartAsync();
            if (TestEnvironment.PastExpiryDate)
                return;

            // Moves the trial start 31 days back, one day past the 30-day trial.
            await QueryAsync("UPDATE chatexport_users SET trial_start_at = NOW() - INTERVAL 31 DAY WHERE userid = @id", first.UserId);
            StartupCheckResult expired = await StartAsync();

            Assert.False(expired.AllowStartup);
            Assert.Equal(StartupBlockReason.TrialExpired, expired.BlockReason);
            // An expired trial reports zero days left.
            Assert.Equal(0, expired.DaysRemaining);
        }

        [Fact]
        public async Task UnreachableDatabaseFallsBackToLocalTrial()
        {
            // Nothing listens on port 1, and the 3-second timeout keeps the failed connection
            // attempt short.
            StartupCheckResult result = await StartAsync("Server=localhost;Port=1;Database=sytevik;User ID=nobody;Connection Timeout=3;");

            if (TestEnvironment.PastExpiryDate)
            {
                Assert.Equal(StartupBlockReason.UnsupportedVersion, result.BlockReason);
                return;
            }

            Assert.True(result.AllowStartup);
            // Without a database the check still allows startup and uses the local trial.
            Assert.False(result.DatabaseAvailable);
            Assert.Equal(30, result.DaysRemaining);

            // Backdating the local trial start file by 31 days makes the offline fallback expire
            // as well.
            new InstallationIdentityService().SaveLocalTrialStart(DateTime.Now.AddDays(-31));
            StartupCheckResult expired = await StartAsync("Server=localhost;Port=1;Database=sytevik;User ID=nobody;Connection Timeout=3;");

            Assert.Equal(StartupBlockReason.TrialExpired, expired.BlockReason);
        }

        [Fact]
        public async Task SessionViewTrackerCountsDistinctSourcesIgnoringCase()
        {
            StartupCheckResult start = await StartAsync();
            if (TestEnvironment.PastExpiryDate)
                return;

            var service = new StartupTrackingService(_connectionString, new InstallationIdentityService());
            // The tracker writes its counts to the session opened by the start above.
            var tracker = new SessionViewTracker(service, start.SessionId);

            await tracker.RegisterViewedSourceAsync("/tmp/export-a");
            await tracker.RegisterViewedSourceAsync("/tmp/export-b.zip");
            // Differs from the first path only in case, so it must not count as a new source.
            await tracker.RegisterViewedSourceAsync("/tmp/EXPORT-A");

            object? fileViews = await QueryAsync("SELECT fileviews FROM chatexport_sessions WHERE sessionid = @id", start.SessionId);

            // Three registrations over two distinct paths give 2.
            Assert.Equal(2, Convert.ToInt32(fileViews));
        }
    }
}
