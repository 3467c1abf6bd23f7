namespace BeastBreaker.Data
{
    /// <summary>
    /// The scenes SceneTransitioner can load. None is 0, so an unset previousScene reads as None.
    /// </summary>
    public enum SceneID
    {
        None,
        MainMenu,
        Loading,
        IntroScene,
        PreRunMenu,
        Run,
        Map,
        Battle
    }
}
