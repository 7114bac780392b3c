/*
 * A named catalogue and whether it has already been added.
 */
namespace MySites.Core.Interfaces
{
    public interface ICatalogue
    {
        string CatalogueName { get; set; }
        bool AlreadyAdded { get; set; }
    }
}
