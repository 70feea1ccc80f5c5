/*
 * Four result states, numbered 0 to 3 implicitly; OK is the default.
 */
namespace QUADETOR.Structures
{
	public enum EPQStatusTydne
	{
		OK,
		Fail,
		Bad_Config,
		No_Data
	}
}
