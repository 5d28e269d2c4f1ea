/*
 * Exposes which config variant is active: main or the first A/B test.
 */
namespace Core.Services
{
    public enum VariantConfig
    {
        Main,
        ABTest1,
    }

    public interface IABTestService
    {
        VariantConfig VariantConfig { get; }
    }
}
