/*
 * Blend choices for combining bloom with the screen: screen blending or additive.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
  public enum BloomScreenBlendMode
  {
    Screen = 0,
    Add = 1,
  }
}
