/*
 * Lens flare style and tweak level choices, numbered explicitly from zero.
 */
namespace UnityStandardAssets.ImageEffects
{
  public enum LensflareStyle34 {
    Ghosting = 0,
    Anamorphic = 1,
    Combined = 2,
  }

  public enum TweakMode34 {
    Basic = 0,
    Complex = 1,
  }
}
