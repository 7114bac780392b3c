/*
 * Names the site platforms; Unknown sits at int.MaxValue, apart from the others.
 */
namespace MySites.Core.CmsStuff
{
    public enum CmsType
    {
        Ucoz,
        Wordpress,
        Dle,
        Joomla,
        Vkontakte,
        Unknown = int.MaxValue
    }
}
