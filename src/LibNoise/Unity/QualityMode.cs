/*
 * Three quality levels, numbered implicitly Low 0, Medium 1, High 2.
 */
namespace LibNoise.Unity
{
	public enum QualityMode
	{
		Low,
		Medium,
		High,
	}
}
