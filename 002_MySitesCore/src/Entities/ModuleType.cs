/*
 * Lists content module kinds; Generic is fixed at int.MaxValue, apart from the others.
 */
namespace MySites.Core.Entities
{
    public enum ModuleType
    {
        Blog,
        Photo,
        Board,
        Dir,
        Forum,
        Load,
        News,
        Publ,
        Stuff,
        PrivateMessages,
        VkPage,
        Generic = int.MaxValue
    }
}
