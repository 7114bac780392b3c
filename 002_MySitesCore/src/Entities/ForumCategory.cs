using System.Collections.Generic;

namespace MySites.Core.Entities
{
    /// <summary>
    /// A category of a forum with its sections.
    /// </summary>
    public class ForumCategory
    {
        public ForumCategory()
        {
            Items = new List<ForumCategoryItem>();
        }

        public string Title { get; set; }

        public List<ForumCategoryItem> Items { get; set; }
    }
}
