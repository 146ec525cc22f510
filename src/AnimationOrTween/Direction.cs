/*
 * Signed play direction: negative reverses, zero toggles, positive plays forward.
 */
namespace AnimationOrTween
{
	[DoNotObfuscateNGUI]
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
