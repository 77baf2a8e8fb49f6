using Xamarin.Forms;

namespace DorvaTia.Extras.Effects
{
    /// <summary>
    /// Every platform effect is exported under this resolution group.
    /// </summary>
    public static class EffectGroup
    {
        public const string Name = "DorvaTia";
    }

    public class BoldLabelEffect : RoutingEffect
    {
        public BoldLabelEffect() : base(EffectGroup.Name + ".BoldLabelEffectDroid") { }
    }

    public class LabelleadingEffect : RoutingEffect
    {
        public double Leading { get; set; }

        public LabelleadingEffect() : base(EffectGroup.Name + ".LeadingLabelEffectDroid") { }
    }

    public class ScaleEffect : RoutingEffect
    {
        public double HorizontalScale { get; set; }

        public ScaleEffect() : base(EffectGroup.Name + ".ScaleEffect") { }
    }

    public class UnscrollableWebViewEffect : RoutingEffect
    {
        public UnscrollableWebViewEffect() : base(EffectGroup.Name + ".UnscrollableWebViewEffect") { }
    }

    public class FontEffect : RoutingEffect
    {
        public string FontName { get; set; }

        public FontEffect() : base(EffectGroup.Name + ".FontEffect") { }
    }
}
