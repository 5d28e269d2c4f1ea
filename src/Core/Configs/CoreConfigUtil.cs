/*
 * Static holder for the CoreConfiguration that CoreContext assigns during registration.
 */
namespace Core.Configs
{
    public class CoreConfigUtil
    {
        public static CoreConfiguration CoreConfiguration;
    }
}
