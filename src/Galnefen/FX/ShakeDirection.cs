namespace Galnefen.FX
{
	/// <summary>
	/// Axis a ShakeDefinition moves along. Directional shakes follow the direction given to the
	/// shake; Random picks both axes.
	/// </summary>
	public enum ShakeDirection
	{
		Random,
		Horizontal,
		Vertical,
		Directional,
	}
}
