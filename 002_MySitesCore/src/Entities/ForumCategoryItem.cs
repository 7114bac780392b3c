namespace MySites.Core.Entities
{
    /// <summary>
    /// A forum section; the user may switch it off to ignore its topics.
    /// </summary>
    public class ForumCategoryItem
    {
        public ForumCategoryItem()
        {
            IsEnabled = true;
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public bool IsEnabled { get; set; }
    }
}
