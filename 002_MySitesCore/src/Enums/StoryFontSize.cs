/*
 * The three text size choices for showing a story.
 */
namespace MySites.Core.Enums
{
    public enum StoryFontSize
    {
        Small,
        Normal,
        Large
    }
}
