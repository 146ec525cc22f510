/*
 * Three choices for how a disabled target is treated when playback starts.
 */
namespace AnimationOrTween
{
	[DoNotObfuscateNGUI]
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
