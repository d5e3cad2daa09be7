// Stand-in for DOTween: a sequence that records which update drives it. Not DOTween: a plain
// replacement, with no animation of its own.
namespace DG.Tweening
{
    public enum UpdateType
    {
        Normal,
        Fixed,
    }

    public class Sequence
    {
        public UpdateType updateType { get; internal set; }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence SetUpdate(this Sequence t, UpdateType updateType)
        {
            t.updateType = updateType;
            return t;
        }
    }
}
