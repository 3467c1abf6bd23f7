/*
 * Defines intro, end and modify-operation enums, each defaulting to its first member, plus shared
 * arena and grind constants.
 */
namespace BeastBreaker
{
	public enum IntroMode
    {
        NoIntro,
        AmbushIntro,
        UnawareIntro,
    }

    public enum EndCondition
    {
        None,
        PlayerQuit,
        AvatarDied,
        BeastFlee,
        BeastDefeated,
    }

    public enum ModifyOp
    {
        Set,
        Add,
        Subtract,
        Multiply,
        Divide,
    }
    
    public static class Constants
    {
        public const float ARENA_ASPECT_RATIO = 1.285f;
        public const float ARENA_CENTER_RATIO = 0.5f;

        public const float MAX_GRIND_ANGLE = 30f;
        /// <summary>
        /// Evaluates at compile time to 1/12, about 0.0833.
        /// </summary>
        public const float GRIND_TIME_THRESHOLD = 1f / 12f;
    }

    
}
