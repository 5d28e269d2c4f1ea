/*
 * Service that exposes a VariantConfig, assignable only from inside this class.
 */
using Core.LoopSystem;

namespace Core.Services
{
    public class ABTestService : Service, IABTestService
    {
        public VariantConfig VariantConfig { get; private set; }
    }
}
