// Stand-in for the bloom camera effect of Unity's Standard Assets, with the fields the game
// sets (threshhold spelt as the game spells it). Nothing is drawn: the values are only kept.
public class BloomOptimized : PostEffectsBase
{
    public float threshhold = 0.25f;
    public float intensity = 0.75f;
    public float blurSize = 1.0f;
}
