using System;

namespace sytevik
{
    /// <summary>
    /// Outcome of the startup check; AllowStartup is false until the check allows it.
    /// </summary>
    internal sealed class StartupCheckResult
    {
        public bool AllowStartup { get; set; }
        public StartupBlockReason BlockReason { get; set; }
        public int DaysRemaining { get; set; }
        public DateTime TrialStartAt { get; set; }
        public string InstallationId { get; set; } = "";
        public bool DatabaseAvailable { get; set; }
        public int UserId { get; set; }
        public int SessionId { get; set; }
    }
}
