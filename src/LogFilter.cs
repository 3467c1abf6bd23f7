/*
 * Enumerates log categories; System is member zero and so the default.
 */
namespace BeastBreaker
{
    public enum LogFilter
    {
        System,
        Game,
        Beast,
        Audio,
        Input,
        UI,
        Save,
        Animation,
        ReactionTree,
        SceneTransitioner,
        MissingAsset,
    }
}
