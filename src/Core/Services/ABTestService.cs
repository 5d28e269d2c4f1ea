using Core.LoopSystem;

namespace Core.Services
{
    public class ABTestService : Service, IABTestService
    {
        /// <summary>
        /// Read-only from outside; it can be set only from within this class.
        /// </summary>
        public VariantConfig VariantConfig { get; private set; }
    }
}
