/*
 * Decides whether an object is disabled after playing; the values share Direction's signs.
 */
namespace AnimationOrTween
{
	[DoNotObfuscateNGUI]
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
