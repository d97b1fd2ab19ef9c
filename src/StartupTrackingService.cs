/*
 * Decides at each launch whether the application may start, using a trial start date stored on the
 * machine and per-installation rows in a MySQL database, and records the launch as a session.
 * CheckAndRegisterStartupAsync first checks a fixed expiry date. Without a connection string, or
 * after any database error, it uses only the local trial start. Otherwise it creates the tables if
 * needed, finds or inserts the user row, takes the earliest known trial start, writes that back to
 * both stores and allows a 30-day window. A session row is added only when startup is allowed, and
 * UpdateSessionFileViewsAsync later writes a file-view count into that row by its id.
 */
using MySql.Data.MySqlClient;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace sytevik
{
    internal sealed class StartupTrackingService
    {
        /// <summary>
        /// Compared against now.Date, so startup is still allowed on this day and blocked from the
        /// next day on, whatever the trial state or database availability.
        /// </summary>
        private static readonly DateTime HardExpiryDate = new DateTime(2026, 12, 15);

        private readonly string _connectionString;
        private readonly InstallationIdentityService _identityService;

        public StartupTrackingService(string connectionString, InstallationIdentityService identityService)
        {
            // Null is stored as an empty string, so later checks need only IsNullOrWhiteSpace; a
            // blank value means local-only mode.
            _connectionString = connectionString ?? "";
            _identityService = identityService;
        }

        /// <summary>
        /// Doesn't throw for database problems: the catch below turns any failure into the local
        /// fallback. All timestamps come from DateTime.Now, so stored times and trial arithmetic
        /// use the machine's local time zone.
        /// </summary>
        public async Task<StartupCheckResult> CheckAndRegisterStartupAsync(AppLanguage language, string country)
        {
            StartupCheckResult result = new StartupCheckResult();

            string installationId = _identityService.GetOrCreateInstallationId();
            string appVersion = AppVersionService.GetVersionString();
            // Captured once, so every write and every comparison in this call uses the same
            // instant.
            DateTime now = DateTime.Now;
            DateTime? localTrialStart = _identityService.GetLocalTrialStart();
            string languageName = GetLanguageName(language);
            string countryName = string.IsNullOrWhiteSpace(country) ? "Unknown" : country;

            // Set before any early return, so even blocked results carry the installation id.
            result.InstallationId = installationId;

            // Checked before the database is touched, so this block also applies offline;
            // TrialStartAt is set to now only so the field has a value.
            if (now.Date > HardExpiryDate)
            {
                result.AllowStartup = false;
                result.BlockReason = StartupBlockReason.UnsupportedVersion;
                result.DaysRemaining = 0;
                result.TrialStartAt = now;
                return result;
            }

            if (string.IsNullOrWhiteSpace(_connectionString))
            {
                ApplyLocalTrialFallback(result, localTrialStart, now);
                return result;
            }

            try
            {
                // Anything that throws from here on lands in the catch, even after
                // DatabaseAvailable was set to true; the fallback then sets it back to false.
                using (MySqlConnection connection = new MySqlConnection(_connectionString))
                {
                    await connection.OpenAsync();
                    result.DatabaseAvailable = true;

                    // Runs on every startup; IF NOT EXISTS makes it harmless once the tables exist
                    // and lets the first run work on an empty database.
                    await EnsureTablesAsync(connection);

                    UserRecord? user = await GetUserByInstallationIdAsync(connection, installationId);

                    if (user == null)
                    {
                        // A trial already counted locally carries into the new row instead of
                        // restarting from now.
                        DateTime newTrialStart = localTrialStart ?? now;

                        int userId = await InsertUserAsync(
                            connection,
                            installationId,
                            appVersion,
                            newTrialStart,
                            now,
                            countryName,
                            languageName);

                        // Mirrors what InsertUserAsync wrote (one startup, status 0), so the
                        // shared steps below treat new and existing users alike.
                        user = new UserRecord
                        {
                            UserId = userId,
                            InstallationId = installationId,
                            Version = appVersion,
                            Startups = 1,
                            Status = 0,
                            FirstSeenAt = now,
                            LastSeenAt = now,
                            TrialStartAt = newTrialStart
                        };
                    }
                    else
                    {
                        // Status 1 blocks this installation before its counters are updated or a
                        // session is added; it reports the same reason as the expiry date.
                        if (user.Status == 1)
                        {
                            result.AllowStartup = false;
                            result.BlockReason = StartupBlockReason.UnsupportedVersion;
                            result.UserId = user.UserId;
                            result.TrialStartAt = user.TrialStartAt;
                            result.DaysRemaining = 0;
                            return result;
                        }

                        await UpdateExistingUserAsync(
                            connection,
                            user.UserId,
                            appVersion,
                            now,
                            countryName,
                            languageName);

                        // Keeps the in-memory copy in step with the SQL increment; the row is not
                        // read back.
                        user.Startups++;
                        user.Version = appVersion;
                        user.LastSeenAt = now;
                    }

                    // The trial start can only move earlier. For example, a local start on day 10,
                    // a stored start on day 12 and a first session on day 11, with now on day 20,
                    // give day 10, and the row is updated from 12 to 10. Removing either the local
                    // value or the row alone doesn't restart the trial.
                    DateTime? earliestSessionStart = await GetEarliestSessionStartAsync(connection, user.UserId);
                    DateTime effectiveTrialStart = GetEarliestDate(localTrialStart, user.TrialStartAt, earliestSessionStart, now);

                    // Writes only when the value changed, so most launches skip this update.
                    if (effectiveTrialStart != user.TrialStartAt)
                    {
                        await UpdateUserTrialStartAsync(connection, user.UserId, effectiveTrialStart);
                        user.TrialStartAt = effectiveTrialStart;
                    }

                    // Keeps the local copy equal to the database value, so a later offline launch
                    // counts from the same start.
                    _identityService.SaveLocalTrialStart(effectiveTrialStart);

                    int daysRemaining = CalculateDaysRemaining(effectiveTrialStart, now);

                    result.UserId = user.UserId;
                    result.TrialStartAt = effectiveTrialStart;
                    result.DaysRemaining = daysRemaining;

                    // An expired trial returns before a session is inserted, so SessionId keeps
                    // its default.
                    if (daysRemaining <= 0)
                    {
                        result.AllowStartup = false;
                        result.BlockReason = StartupBlockReason.TrialExpired;
                        return result;
                    }

                    int sessionId = await InsertSessionAsync(connection, user.UserId, appVersion, now);

                    result.SessionId = sessionId;
                    result.AllowStartup = true;
                    result.BlockReason = StartupBlockReason.None;
                    return result;
                }
            }
            catch
            {
                // Catches every exception, including a failed insert when two launches race on the
                // unique installation id, or a failed session insert; the local trial start then
                // decides alone.
                ApplyLocalTrialFallback(result, localTrialStart, now);
                return result;
            }
        }

        /// <summary>
        /// Best effort: returns quietly without a positive session id (as after a blocked or
        /// offline startup) or without a connection string, and ignores any database error, so
        /// callers never see a failure.
        /// </summary>
        public async Task UpdateSessionFileViewsAsync(int sessionId, int fileViews)
        {
            if (sessionId <= 0 || string.IsNullOrWhiteSpace(_connectionString))
            {
                return;
            }

            try
            {
                using (MySqlConnection connection = new MySqlConnection(_connectionString))
                {
                    await connection.OpenAsync();

                    using (MySqlCommand command = new MySqlCommand(@"
UPDATE chatexport_sessions
SET fileviews = @fileviews
WHERE sessionid = @sessionid;", connection))
                    {
                        command.Parameters.AddWithValue("@fileviews", fileViews);
                        command.Parameters.AddWithValue("@sessionid", sessionId);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves now as the trial start only when none is stored locally, so the first offline run
        /// starts the trial and later runs count from it. UserId and SessionId in the result are
        /// left as they were.
        /// </summary>
        private void ApplyLocalTrialFallback(
            StartupCheckResult result,
            DateTime? localTrialStart,
            DateTime now)
        {
            DateTime trialStartAt = localTrialStart ?? now;

            if (localTrialStart == null)
            {
                _identityService.SaveLocalTrialStart(trialStartAt);
            }

            result.DatabaseAvailable = false;
            result.TrialStartAt = trialStartAt;
            result.DaysRemaining = CalculateDaysRemaining(trialStartAt, now);

            if (result.DaysRemaining <= 0)
            {
                result.AllowStartup = false;
                result.BlockReason = StartupBlockReason.TrialExpired;
                return;
            }

            result.AllowStartup = true;
            result.BlockReason = StartupBlockReason.None;
        }

        /// <summary>
        /// Users are created first because sessions reference them; with the cascade rules,
        /// deleting a user row also removes its sessions.
        /// </summary>
        private async Task EnsureTablesAsync(MySqlConnection connection)
        {
            using (MySqlCommand commandUsers = new MySqlCommand(@"
CREATE TABLE IF NOT EXISTS chatexport_users (
    userid INT NOT NULL AUTO_INCREMENT,
    installation_id VARCHAR(64) NOT NULL,
    version VARCHAR(50) NOT NULL,
    startups INT NOT NULL DEFAULT 0,
    status INT NOT NULL DEFAULT 0,
    first_seen_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    last_seen_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    trial_start_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    country VARCHAR(100) NULL,
    language VARCHAR(50) NULL,
    PRIMARY KEY (userid),
    UNIQUE KEY uq_chatexport_users_installation_id (installation_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_0900_ai_ci;", connection))
            {
                await commandUsers.ExecuteNonQueryAsync();
            }

            using (MySqlCommand commandSessions = new MySqlCommand(@"
CREATE TABLE IF NOT EXISTS chatexport_sessions (
    sessionid INT NOT NULL AUTO_INCREMENT,
    userid INT NOT NULL,
    datestart DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    fileviews INT NOT NULL DEFAULT 0,
    version VARCHAR(50) NOT NULL,
    PRIMARY KEY (sessionid),
    KEY ix_chatexport_sessions_userid (userid),
    CONSTRAINT fk_chatexport_sessions_user
        FOREIGN KEY (userid)
        REFERENCES chatexport_users(userid)
        ON DELETE CASCADE
        ON UPDATE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_0900_ai_ci;", connection))
            {
                await commandSessions.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// installation_id has a unique key, so at most one row matches. Returns null when there is
        /// none, which makes the caller insert a new user.
        /// </summary>
        private async Task<UserRecord?> GetUserByInstallationIdAsync(MySqlConnection connection, string installationId)
        {
            using (MySqlCommand command = new MySqlCommand(@"
SELECT userid, installation_id, version, startups, status, first_seen_at, last_seen_at, trial_start_at
FROM chatexport_users
WHERE installation_id = @installation_id
LIMIT 1;", connection))
            {
                command.Parameters.AddWithValue("@installation_id", installationId);

                using (var reader = (MySqlDataReader)await command.ExecuteReaderAsync())
                {
                    if (!await reader.ReadAsync())
                    {
                        return null;
                    }

                    return new UserRecord
                    {
                        UserId = reader.GetInt32("userid"),
                        InstallationId = reader.GetString("installation_id"),
                        Version = reader.GetString("version"),
                        Startups = reader.GetInt32("startups"),
                        Status = reader.GetInt32("status"),
                        FirstSeenAt = reader.GetDateTime("first_seen_at"),
                        LastSeenAt = reader.GetDateTime("last_seen_at"),
                        TrialStartAt = reader.GetDateTime("trial_start_at")
                    };
                }
            }
        }

        /// <summary>
        /// The INSERT yields no result set, so ExecuteScalarAsync returns the value of SELECT
        /// LAST_INSERT_ID(), taken on the same connection. The row starts with one startup and
        /// status 0, and first and last seen are both set to now.
        /// </summary>
        private async Task<int> InsertUserAsync(
            MySqlConnection connection,
            string installationId,
            string version,
            DateTime trialStartAt,
            DateTime now,
            string country,
            string language)
        {
            using (MySqlCommand command = new MySqlCommand(@"
INSERT INTO chatexport_users
(
    installation_id,
    version,
    startups,
    status,
    first_seen_at,
    last_seen_at,
    trial_start_at,
    country,
    language
)
VALUES
(
    @installation_id,
    @version,
    1,
    0,
    @first_seen_at,
    @last_seen_at,
    @trial_start_at,
    @country,
    @language
);

SELECT LAST_INSERT_ID();", connection))
            {
                command.Parameters.AddWithValue("@installation_id", installationId);
                command.Parameters.AddWithValue("@version", version);
                command.Parameters.AddWithValue("@first_seen_at", now);
                command.Parameters.AddWithValue("@last_seen_at", now);
                command.Parameters.AddWithValue("@trial_start_at", trialStartAt);
                command.Parameters.AddWithValue("@country", country);
                command.Parameters.AddWithValue("@language", language);

                object? scalar = await command.ExecuteScalarAsync();
                return Convert.ToInt32(scalar, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The startup count is incremented in SQL, not copied from memory. Country and language
        /// are overwritten with the latest values; first_seen_at and trial_start_at stay unchanged.
        /// </summary>
        private async Task UpdateExistingUserAsync(
            MySqlConnection connection,
            int userId,
            string version,
            DateTime now,
            string country,
            string language)
        {
            using (MySqlCommand command = new MySqlCommand(@"
UPDATE chatexport_users
SET
    version = @version,
    startups = startups + 1,
    last_seen_at = @last_seen_at,
    country = @country,
    language = @language
WHERE userid = @userid;", connection))
            {
                command.Parameters.AddWithValue("@version", version);
                command.Parameters.AddWithValue("@last_seen_at", now);
                command.Parameters.AddWithValue("@country", country);
                command.Parameters.AddWithValue("@language", language);
                command.Parameters.AddWithValue("@userid", userId);

                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Called only when the merged trial start is earlier than the stored one, so this column
        /// only moves backwards.
        /// </summary>
        private async Task UpdateUserTrialStartAsync(
            MySqlConnection connection,
            int userId,
            DateTime trialStartAt)
        {
            using (MySqlCommand command = new MySqlCommand(@"
UPDATE chatexport_users
SET trial_start_at = @trial_start_at
WHERE userid = @userid;", connection))
            {
                command.Parameters.AddWithValue("@trial_start_at", trialStartAt);
                command.Parameters.AddWithValue("@userid", userId);

                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// MIN over no rows returns one NULL, which arrives as DBNull.Value; both that and null
        /// become null, so GetEarliestDate skips the value for a user without sessions.
        /// </summary>
        private async Task<DateTime?> GetEarliestSessionStartAsync(MySqlConnection connection, int userId)
        {
            using (MySqlCommand command = new MySqlCommand(@"
SELECT MIN(datestart)
FROM chatexport_sessions
WHERE userid = @userid;", connection))
            {
                command.Parameters.AddWithValue("@userid", userId);

                object? scalar = await command.ExecuteScalarAsync();
                if (scalar == null || scalar == DBNull.Value)
                {
                    return null;
                }

                return Convert.ToDateTime(scalar, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// datestart is set to now, so the next call to GetEarliestSessionStartAsync sees this
        /// launch. fileviews starts at 0 until UpdateSessionFileViewsAsync changes it.
        /// </summary>
        private async Task<int> InsertSessionAsync(
            MySqlConnection connection,
            int userId,
            string version,
            DateTime now)
        {
            using (MySqlCommand command = new MySqlCommand(@"
INSERT INTO chatexport_sessions
(
    userid,
    datestart,
    fileviews,
    version
)
VALUES
(
    @userid,
    @datestart,
    0,
    @version
);

SELECT LAST_INSERT_ID();", connection))
            {
                command.Parameters.AddWithValue("@userid", userId);
                command.Parameters.AddWithValue("@datestart", now);
                command.Parameters.AddWithValue("@version", version);

                object? scalar = await command.ExecuteScalarAsync();
                return Convert.ToInt32(scalar, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns the smallest value present, skipping nulls, and never a value later than
        /// fallback. Because callers pass now, the result is never in the future.
        /// </summary>
        private DateTime GetEarliestDate(
            DateTime? localTrialStart,
            DateTime? databaseTrialStart,
            DateTime? earliestSessionStart,
            DateTime fallback)
        {
            DateTime bestValue = fallback;

            if (localTrialStart.HasValue && localTrialStart.Value < bestValue)
            {
                bestValue = localTrialStart.Value;
            }

            if (databaseTrialStart.HasValue && databaseTrialStart.Value < bestValue)
            {
                bestValue = databaseTrialStart.Value;
            }

            if (earliestSessionStart.HasValue && earliestSessionStart.Value < bestValue)
            {
                bestValue = earliestSessionStart.Value;
            }

            return bestValue;
        }

        /// <summary>
        /// The window ends 30 days after the trial start and is rounded up, so any part of a day
        /// counts as a whole day. A start at 09:00 with now at 14:00 on the same day leaves 29.79
        /// days, which gives 30. One second past the end gives 0. A start in the future, possible
        /// in the local fallback, can give more than 30.
        /// </summary>
        private int CalculateDaysRemaining(DateTime trialStartAt, DateTime now)
        {
            TimeSpan remaining = (trialStartAt.AddDays(30)) - now;

            if (remaining.TotalSeconds <= 0)
            {
                return 0;
            }

            return (int)Math.Ceiling(remaining.TotalDays);
        }

        /// <summary>
        /// Any value not listed maps to "English"; the name is written to the language column on
        /// insert and update.
        /// </summary>
        private static string GetLanguageName(AppLanguage language)
        {
            switch (language)
            {
                case AppLanguage.Dutch:
                    return "Dutch";
                case AppLanguage.German:
                    return "German";
                case AppLanguage.French:
                    return "French";
                case AppLanguage.Italian:
                    return "Italian";
                case AppLanguage.Portuguese:
                    return "Portuguese";
                case AppLanguage.Spanish:
                    return "Spanish";
                default:
                    return "English";
            }
        }

        /// <summary>
        /// Holds the columns read by GetUserByInstallationIdAsync. Status is 0 for new rows and 1
        /// blocks startup.
        /// </summary>
        private sealed class UserRecord
        {
            public int UserId { get; set; }
            public string InstallationId { get; set; } = "";
            public string Version { get; set; } = "";
            public int Startups { get; set; }
            public int Status { get; set; }
            public DateTime FirstSeenAt { get; set; }
            public DateTime LastSeenAt { get; set; }
            public DateTime TrialStartAt { get; set; }
        }
    }
}
