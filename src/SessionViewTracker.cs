using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace sytevik
{
    /// <summary>
    /// Counts the distinct sources (full path, ignoring case) opened in this session and writes
    /// that count to the session row.
    /// </summary>
    internal sealed class SessionViewTracker
    {
        private readonly StartupTrackingService _startupTrackingService;
        private readonly int _sessionId;
        private readonly HashSet<string> _viewedSources = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public SessionViewTracker(StartupTrackingService startupTrackingService, int sessionId)
        {
            _startupTrackingService = startupTrackingService;
            _sessionId = sessionId;
        }

        public async Task RegisterViewedSourceAsync(string path)
        {
            // Reopening a source already counted changes nothing.
            if (!_viewedSources.Add(Path.GetFullPath(path)))
                return;

            await _startupTrackingService.UpdateSessionFileViewsAsync(_sessionId, _viewedSources.Count);
        }
    }
}
