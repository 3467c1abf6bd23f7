namespace BeastBreaker.Beasts.Brains
{
	/// <summary>
	/// Declares no members of its own, so all of its behaviour comes from BeastBrain.
	/// </summary>
	public class MiniBeastBrain : BeastBrain
	{
    }
}
