/*
 * Lets code that takes an optional token check for cancellation in one call.
 */
using System.Threading;

namespace MissingFiles.Extensions {
    public static class CancellationTokenExtensions {

        public static void ThrowIfCancellationRequested(this CancellationToken? cancelToken) {
            // A null token means the caller gave no cancellation, so the check does nothing.
            if (cancelToken != null) {
                cancelToken.Value.ThrowIfCancellationRequested();
            }
        }
    }
}
