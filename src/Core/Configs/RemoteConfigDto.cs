/*
 * Base for parsed remote config records; ParseConfig sets Id from its argument, never from data.
 */
namespace Core.Configs
{
    public abstract class RemoteConfigDto
    {
        [ConfigField(nameof(Id))]
        public string Id { get; set; }
    }
}
