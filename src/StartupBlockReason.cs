/*
 * Defines three values: no block, an unsupported version, or an expired trial.
 */
namespace sytevik
{
    internal enum StartupBlockReason
    {
        None,
        UnsupportedVersion,
        TrialExpired
    }
}
