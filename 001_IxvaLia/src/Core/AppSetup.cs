/*
 * Registers the REST service and logger implementations with DependencyService only on the first
 * call, guarded by a static flag, so later Resolve calls such as BaseNetworkService.RestService
 * can find them.
 */
using IxvaLia.Core.Services;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Core
{
    public static class AppSetup
    {
        static bool isInitialized;

        public static void Setup()
        {
            if (!isInitialized)
            {
                DependencyService.RegisterType<IRestService, IxvaLiaRestService>();

                DependencyService.RegisterType<ILogger, Logger>();

                isInitialized = true;
            }
        }
    }
}
