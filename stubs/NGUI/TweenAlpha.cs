// Stand-in for NGUI's TweenAlpha (UI plug-in): a tween of a widget's alpha; no animation.
public class TweenAlpha : UITweener {
}
