/*
 * Base for page models. It holds a loading flag that notifies listeners, a logger and an exception
 * service resolved from DependencyService, and lifecycle hooks for subclasses to override.
 * RecreateTokenSource replaces a cancellation source with a new one that cancels itself after a
 * timeout.
 */
using IxvaLia.Core.Extensions;
using NorraZo.Core.Services;
using System;
using SanLogger = NorraZo.Core.Interfaces.Services.ILogger;

namespace IxvaLia.Core.Pages
{
    public class BasePage
    {
        /// <summary>
        /// Default timeout passed to CancelAfter when RecreateTokenSource is called without an
        /// explicit value.
        /// </summary>
        protected const int defaultTimeout = 30000; 

        private bool isLoading;
        public virtual bool IsLoading
        {
            get
            {
                return isLoading;
            }
            // The setter raises IsLoadingChanged on every assignment, even when the value is the
            // same as before.
            set
            {
                isLoading = value;
                IsLoadingChanged?.Invoke(this, isLoading);
            }
        }

        public event EventHandler<bool> IsLoadingChanged;
        
        /// <summary>
        /// Both services are resolved as each page instance is created, so they must be registered
        /// before any page is constructed.
        /// </summary>
        protected readonly SanLogger Logger = DependencyService.Resolve<SanLogger>().GetCurrentClassLogger(true);
        protected readonly NorraZo.Core.Interfaces.Services.IExceptionService ExceptionManager = DependencyService.Resolve<NorraZo.Core.Interfaces.Services.IExceptionService>();
        protected ObservableTokenSource tokenSource;

        public enum LoadStatus
        {
            Finished,
            Fail
        }

        /// <summary>
        /// The parameter hides the tokenSource field, so this method never updates the field and
        /// callers must store the returned source. Any existing source is cancelled manually before
        /// it is replaced.
        /// </summary>
        public ObservableTokenSource RecreateTokenSource(ObservableTokenSource tokenSource, int timeout = defaultTimeout)
        {
            if (tokenSource != null)
            {
                tokenSource.CancelManually();
            }
            tokenSource = new ObservableTokenSource();
            tokenSource.CancelAfter(timeout);
            return tokenSource;
        }

        public virtual void OnPageLaunched()
        {
            // GetType gives the concrete subclass, so the log names the actual page rather than
            // BasePage.
            Logger.Info("Page pushed: " + GetType().Name);
        }

        public virtual void OnPageWillClose()
        {
        }

        public virtual void OnPageClose()
        {
        }
    }
}
