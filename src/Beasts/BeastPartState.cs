/*
 * Declares an empty class with no fields or methods.
 */
namespace BeastBreaker.Beasts {
	public class BeastPartState {

	}
}
