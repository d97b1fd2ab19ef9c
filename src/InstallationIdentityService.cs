/*
 * Keeps a per-user installation identifier and a trial start time as text files in a "sytevik"
 * folder under local application data. The constructor builds both paths and creates the folder,
 * so the other methods can read and write without checking for it. File errors are swallowed:
 * reads fall back to null or a fresh identifier, and writes fail silently.
 */
using System;
using System.Globalization;
using System.IO;

namespace sytevik;

internal sealed class InstallationIdentityService
{
    private readonly string _appFolder;
    private readonly string _installationIdFilePath;
    private readonly string _trialStartFilePath;

    public InstallationIdentityService()
    {
        _appFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "sytevik");

        _installationIdFilePath = Path.Combine(_appFolder, "installation-id.txt");
        _trialStartFilePath = Path.Combine(_appFolder, "trial-start.txt");

        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(_appFolder);
    }

    public string GetOrCreateInstallationId()
    {
        try
        {
            if (File.Exists(_installationIdFilePath))
            {
                var existingId = File.ReadAllText(_installationIdFilePath).Trim();
                // An empty or whitespace-only file counts as missing, so a new identifier replaces
                // it.
                if (!string.IsNullOrWhiteSpace(existingId))
                {
                    return existingId;
                }
            }
        }
        catch
        {
        }

        var newId = Guid.NewGuid().ToString("D");

        // If this write fails, the new identifier is still returned, and the next call generates a
        // different one.
        try
        {
            File.WriteAllText(_installationIdFilePath, newId);
        }
        catch
        {
        }

        return newId;
    }

    public DateTime? GetLocalTrialStart()
    {
        try
        {
            if (!File.Exists(_trialStartFilePath))
            {
                return null;
            }

            var raw = File.ReadAllText(_trialStartFilePath).Trim();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }

            // Round-trip parsing matches the "O" text that SaveLocalTrialStart writes and keeps
            // its DateTimeKind.
            if (DateTime.TryParse(
                raw,
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out var parsed))
            {
                return parsed;
            }

            // Falls back to the current culture for values not in round-trip form.
            if (DateTime.TryParse(raw, out parsed))
            {
                return parsed;
            }
        }
        catch
        {
        }

        return null;
    }

    public void SaveLocalTrialStart(DateTime trialStart)
    {
        try
        {
            File.WriteAllText(
                _trialStartFilePath,
                trialStart.ToString("O", CultureInfo.InvariantCulture));
        }
        catch
        {
        }
    }

    public string GetAppFolder()
    {
        return _appFolder;
    }
}
