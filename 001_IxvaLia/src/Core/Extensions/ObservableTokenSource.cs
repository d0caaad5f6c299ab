/*
 * Cancellation source that remembers whether cancellation came through CancelManually.
 */
using System.Threading;

namespace IxvaLia.Core.Extensions
{
    public class ObservableTokenSource : CancellationTokenSource
    {
        public bool WasManuallyCancelled { get; private set; }

        public void CancelManually()
        {
            // Set before Cancel so token callbacks already see it true.
            WasManuallyCancelled = true;
            Cancel();
        }
    }
}
